/*
 * Fetches courses from the Google data service and converts them to CourseData, sharing one
 * pending request. A call made while a fetch is pending awaits the same completion source instead
 * of sending a second request. The source is cleared after success or failure, so the next call
 * after completion fetches fresh data. A failure is passed to the waiting callers and rethrown to
 * the first caller.
 */
using Cysharp.Threading.Tasks;
using Google.Apis.Classroom.v1.Data;
using System.Collections.Generic;
using MelvoRio.CantWaitToLearn.Authentication;
using MelvoRio.CantWaitToLearn.Classroom;

namespace MelvoRio.CantWaitToLearn.Classroom
{
    internal class CoursesFetcher
    {
        private readonly GoogleDataService googleDataService;
        private UniTaskCompletionSource<List<CourseData>> fetchCoursesCompletionSource;

        public CoursesFetcher(GoogleDataService googleDataService)
        {
            this.googleDataService = googleDataService;
        }

        public async UniTask<List<CourseData>> Perform()
        {
            if (fetchCoursesCompletionSource != null)
            {
                return await fetchCoursesCompletionSource.Task;
            }

            fetchCoursesCompletionSource = new UniTaskCompletionSource<List<CourseData>>();

            List<CourseData> courseDataList = new List<CourseData>();

            try
            {
                List<Course> courses = await googleDataService.GetCourses("", "");

                foreach (Course course in courses)
                {
                    courseDataList.Add(new CourseData(course.Id, course.Name, course.Description));
                }
            }
            catch (System.Exception exception)
            {
                // The field is nulled before the source is faulted, so a later call starts a new
                // fetch instead of reusing the failed one.
                UniTaskCompletionSource<List<CourseData>> failedCompletionSource = fetchCoursesCompletionSource;
                fetchCoursesCompletionSource = null;
                failedCompletionSource.TrySetException(exception);
                throw;
            }

            fetchCoursesCompletionSource.TrySetResult(courseDataList);

            List<CourseData> resultCourseDataList = await fetchCoursesCompletionSource.Task;

            fetchCoursesCompletionSource = null;

            return resultCourseDataList;
        }
    }
}
