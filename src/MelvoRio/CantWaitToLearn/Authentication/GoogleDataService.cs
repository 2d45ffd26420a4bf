/*
 * Reads the signed-in user's Google Classroom data and keeps their per-user files in blob storage.
 * Every API read goes through Get, which takes a current access token from the injected
 * AccessTokenRefresher, sends a bearer GET and deserializes the JSON. Get returns null when no
 * token is available or the request fails. List endpoints go through GetAllPages, which follows
 * nextPageToken until it is empty. Progress and profile blob names are built from the user's
 * Classroom id, so those methods first resolve the classroom profile. That profile and the user's
 * stored profile data are cached until Reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Google.Apis.Classroom.v1.Data;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using Zenject;
using MelvoRio.CantWaitToLearn.Authentication.Data;
using MelvoRio.CantWaitToLearn.Authentication.Models;
using MelvoRio.CantWaitToLearn.Classroom;
using MelvoRio.CantWaitToLearn.Classroom.Models;
using MelvoRio.CantWaitToLearn.Storage;
using MelvoRio.CantWaitToLearn.User.Models;

namespace MelvoRio.CantWaitToLearn.Authentication
{
    /// <summary>
    /// The signed-in Google user's classroom data: courses, students, course work and submissions
    /// from the Classroom API with the user's access token; class configs, the user's profile and
    /// progress in blob storage under the classroom ids.
    /// </summary>
    public class GoogleDataService
    {
        [Inject] private readonly AccessTokenRefresher accessTokenRefresher;
        [Inject] private readonly AzureContainerStorageService storageService;

        /// <summary>
        /// Set only after a successful fetch. A failed fetch leaves it null, so the next call tries
        /// again.
        /// </summary>
        private ClassroomProfile classroomProfile;
        private UserProfileData currentUserDataProfile;

        /// <summary>True once a Google user has signed in.</summary>
        public bool Initialized => accessTokenRefresher.HasToken;

        /// <summary>
        /// Null until GetCurrentUserDataProfile or SaveCurrentUserDataProfile has put a profile in
        /// the cache.
        /// </summary>
        public Guid? CurrentlyLoggedInUserGuid => currentUserDataProfile?.PlayerGuid.Value;

        public void Reset()
        {
            classroomProfile = null;
            currentUserDataProfile = null;
            // Clearing the token as well makes Initialized false, and every API read then returns
            // null until the next sign-in.
            accessTokenRefresher.Reset();
        }

        public async UniTask<ClassroomProfile> GetClassroomProfileOfAuthenticatedUser()
        {
            if (classroomProfile != null) return classroomProfile;

            var profile = await Get<UserProfile>(GoogleClassroomEndpoints.MyProfile);
            if (profile != null)
            {
                // FullName is read through the null-conditional operator, so a response without a
                // name object yields a null Name.
                classroomProfile = new ClassroomProfile { Id = profile.Id, Name = profile.Name?.FullName, EmailAddress = profile.EmailAddress };
            }
            return classroomProfile;
        }

        /// <summary>
        /// Active courses; "me" as teacherId gives the courses the user teaches, empty filters all
        /// the user's courses.
        /// </summary>
        public async UniTask<List<Course>> GetCourses(string teacherId, string studentId)
        {
            // For example, teacherId "me" with an empty studentId gives
            // "?courseStates=ACTIVE&teacherId=me". The query already starts with "?", so
            // GetAllPages can append "&pageToken=…".
            var query = "?courseStates=ACTIVE"
                        + (string.IsNullOrEmpty(teacherId) ? "" : "&teacherId=" + Uri.EscapeDataString(teacherId))
                        + (string.IsNullOrEmpty(studentId) ? "" : "&studentId=" + Uri.EscapeDataString(studentId));
            return await GetAllPages<ListCoursesResponse, Course>(GoogleClassroomEndpoints.Courses + query, r => r.Courses, r => r.NextPageToken);
        }

        public async UniTask<List<Student>> GetClassroomStudents(string courseId)
        {
            // The trailing "?" lets GetAllPages append "&pageToken=…", giving
            // ".../students?&pageToken=abc" on later pages.
            return await GetAllPages<ListStudentsResponse, Student>(GoogleClassroomEndpoints.Students(courseId) + "?", r => r.Students, r => r.NextPageToken);
        }

        public async UniTask<CourseWork> GetCourseWork(string courseId, string title, string workType)
        {
            // All pages are fetched and then filtered locally. The result is the first item
            // matching both title and work type, or null when none match.
            var courseWork = await GetAllPages<ListCourseWorkResponse, CourseWork>(GoogleClassroomEndpoints.CourseWork(courseId) + "?", r => r.CourseWork, r => r.NextPageToken);
            return courseWork.FirstOrDefault(w => w.Title == title && w.WorkType == workType);
        }

        /// <summary>The signed-in student's submission for the course work.</summary>
        public async UniTask<StudentSubmission> GetStudentSubmission(string courseId, CourseWork courseWork, string workType)
        {
            // "userId=me" limits the listing to the caller's own submissions, so only the work
            // type still needs filtering.
            var submissions = await GetAllPages<ListStudentSubmissionsResponse, StudentSubmission>(
                GoogleClassroomEndpoints.StudentSubmissions(courseId, courseWork.Id) + "?userId=me", r => r.StudentSubmissions, r => r.NextPageToken);
            return submissions.FirstOrDefault(s => s.CourseWorkType == workType);
        }

        public async UniTask<ClassConfig> GetClassConfig(string courseId)
        {
            // Class configs are keyed only by course id, so they need no signed-in profile.
            return await storageService.RetrieveObjectFromAzureBlobStorage<ClassConfig>(GoogleDataStorage.ClassConfigContainer, GoogleDataStorage.ClassConfigFile(courseId));
        }

        public async UniTask SaveCourseConfig(string courseId, ClassConfig config)
        {
            await storageService.UploadObjectToAzureBlobStorage(config, GoogleDataStorage.ClassConfigContainer, GoogleDataStorage.ClassConfigFile(courseId));
        }

        public async UniTask<UserProgressData> GetUserProgressData(string programmeId, string classId)
        {
            var profile = await GetClassroomProfileOfAuthenticatedUser();
            // Without a resolvable profile there is no blob name to read, so null is returned.
            if (profile == null) return null;
            return await storageService.RetrieveObjectFromAzureBlobStorage<UserProgressData>(GoogleDataStorage.UserProgressContainer, GoogleDataStorage.UserProgressFile(profile.Id, programmeId, classId));
        }

        public async UniTask SaveUserProgressData(UserProgressData progressData, string programmeId, string classId)
        {
            var profile = await GetClassroomProfileOfAuthenticatedUser();
            // Without a profile the save is silently skipped.
            if (profile == null) return;
            await storageService.UploadObjectToAzureBlobStorage(progressData, GoogleDataStorage.UserProgressContainer, GoogleDataStorage.UserProgressFile(profile.Id, programmeId, classId));
        }

        public async UniTask<UserProfileData> GetCurrentUserDataProfile()
        {
            // When no one is signed in, this returns whatever is cached, which Reset leaves null.
            // A null read from storage is not cached, so the next call reads storage again.
            if (currentUserDataProfile != null || !Initialized) return currentUserDataProfile;

            var profile = await GetClassroomProfileOfAuthenticatedUser();
            if (profile == null) return null;
            currentUserDataProfile = await storageService.RetrieveObjectFromAzureBlobStorage<UserProfileData>(GoogleDataStorage.UserProfileContainer, GoogleDataStorage.UserProfileFile(profile.Id));
            return currentUserDataProfile;
        }

        public async UniTask SaveCurrentUserDataProfile(UserProfileData profileData)
        {
            var profile = await GetClassroomProfileOfAuthenticatedUser();
            if (profile == null) return;
            // The cache is updated before the upload is awaited.
            currentUserDataProfile = profileData;
            await storageService.UploadObjectToAzureBlobStorage(profileData, GoogleDataStorage.UserProfileContainer, GoogleDataStorage.UserProfileFile(profile.Id));
        }

        /// <summary>The stored profile is overwritten with null, which reads back as no profile.</summary>
        public async UniTask DeleteUserDataProfile()
        {
            var profile = await GetClassroomProfileOfAuthenticatedUser();
            // The cache is cleared even when no profile can be resolved and nothing is uploaded.
            currentUserDataProfile = null;
            if (profile == null) return;
            await storageService.UploadObjectToAzureBlobStorage<UserProfileData>(null, GoogleDataStorage.UserProfileContainer, GoogleDataStorage.UserProfileFile(profile.Id));
        }

        /// <summary>
        /// Collects the items of every page. The page token is escaped and appended to the url with
        /// "&amp;", so the url must already contain a query string.
        /// </summary>
        private async UniTask<List<TItem>> GetAllPages<TResponse, TItem>(string url, Func<TResponse, IList<TItem>> items, Func<TResponse, string> nextPageToken) where TResponse : class
        {
            var result = new List<TItem>();
            string pageToken = null;
            do
            {
                var response = await Get<TResponse>(url + (pageToken == null ? "" : "&pageToken=" + Uri.EscapeDataString(pageToken)));
                // A null response, from a missing token or a failed request, stops paging and
                // returns the items gathered so far rather than failing.
                if (response == null) break;
                if (items(response) != null) result.AddRange(items(response));
                pageToken = nextPageToken(response);
            } while (!string.IsNullOrEmpty(pageToken));
            return result;
        }

        private async UniTask<T> Get<T>(string url) where T : class
        {
            // This call may refresh an expired token before returning it.
            var accessToken = await accessTokenRefresher.GetAccessToken();
            if (string.IsNullOrEmpty(accessToken))
            {
                Debug.LogWarning($"[{GetType().Name}] No Google user is signed in; cannot read {url}");
                return null;
            }

            var request = UnityWebRequest.Get(url);
            request.SetRequestHeader("Authorization", "Bearer " + accessToken);
            try
            {
                await request.SendWebRequest().ToUniTask();
                return JsonConvert.DeserializeObject<T>(request.downloadHandler.text);
            }
            catch (UnityWebRequestException e)
            {
                Debug.LogError($"[{GetType().Name}] Request to {url} failed: {e.Message} ({e.ResponseCode})");
                return null;
            }
        }

        /// <summary>Debug-menu hooks for the classroom integration; none are wired here.</summary>
        public class DebugTooling
        {
        }
    }
}
