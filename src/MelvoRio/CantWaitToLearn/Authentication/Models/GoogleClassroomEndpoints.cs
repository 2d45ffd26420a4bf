using UnityEngine;

namespace MelvoRio.CantWaitToLearn.Authentication.Models
{
    /// <summary>
    /// The Google Classroom REST API (v1) addresses the data service reads, under the base address
    /// of the Resources asset "GoogleClassroom/GoogleClassroomEndpoints".
    /// </summary>
    public class GoogleClassroomEndpoints : ScriptableObject
    {
        public const string ResourcePath = "GoogleClassroom/GoogleClassroomEndpoints";

        [SerializeField] private string baseUrl = "https://classroom.googleapis.com/v1/";

        public static string BaseUrl => (Resources.Load<GoogleClassroomEndpoints>(ResourcePath) ?? CreateInstance<GoogleClassroomEndpoints>()).baseUrl;

        public static string Courses => BaseUrl + "courses";
        public static string Students(string courseId) => $"{BaseUrl}courses/{courseId}/students";
        public static string CourseWork(string courseId) => $"{BaseUrl}courses/{courseId}/courseWork";
        public static string StudentSubmissions(string courseId, string courseWorkId) => $"{BaseUrl}courses/{courseId}/courseWork/{courseWorkId}/studentSubmissions";
        public static string MyProfile => BaseUrl + "userProfiles/me";
    }
}
