/*
 * Fetches the courses the Google data service returns for "me" and converts them to CourseData.
 * Callers that overlap share one request through a completion source held in a field. A caller
 * that arrives while the fetch is pending awaits that source. The field is reset after success or
 * failure, so each later call fetches again.
 */
using System;
using Cysharp.Threading.Tasks;
using Google.Apis.Classroom.v1.Data;
using System.Collections.Generic;
using MelvoRio.CantWaitToLearn.Authentication;
using MelvoRio.CantWaitToLearn.Classroom;

namespace MelvoRio.CantWaitToLearn.Classroom
{
    internal class TeacherCoursesFetcher
    {
        private readonly GoogleDataService googleDataService;
        private UniTaskCompletionSource<List<CourseData>> fetchTeacherCoursesCompletionSource;

        public TeacherCoursesFetcher(GoogleDataService googleDataService)
        {
            this.googleDataService = googleDataService;
        }

        public async UniTask<List<CourseData>> Perform()
        {
            if (fetchTeacherCoursesCompletionSource != null)
            {
                return await fetchTeacherCoursesCompletionSource.Task;
            }

            fetchTeacherCoursesCompletionSource = new UniTaskCompletionSource<List<CourseData>>();

            List<Course> courses;
            try
            {
                courses = await googleDataService.GetCourses("me", "");
            }
            catch (Exception exception)
            {
                // Waiting callers get the same exception through TrySetException, and the first
                // caller gets it from the rethrow.
                UniTaskCompletionSource<List<CourseData>> failedSource = fetchTeacherCoursesCompletionSource;
                fetchTeacherCoursesCompletionSource = null;
                failedSource.TrySetException(exception);
                throw;
            }

            List<CourseData> courseDataList = new List<CourseData>();

            foreach (Course course in courses)
            {
                courseDataList.Add(new CourseData(course.Id, course.Name, course.Description));
            }

            fetchTeacherCoursesCompletionSource.TrySetResult(courseDataList);

            // The source has just been completed, so this await returns at once with the same list
            // given to any waiting callers.
            List<CourseData> resultCourseDataList = await fetchTeacherCoursesCompletionSource.Task;

            fetchTeacherCoursesCompletionSource = null;

            return resultCourseDataList;
        }
    }
}
