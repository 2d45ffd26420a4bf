namespace MelvoRio.CantWaitToLearn.Authentication.Models
{
    /// <summary>
    /// The Google Classroom REST API (v1) addresses the data service reads.
    /// </summary>
    public static class GoogleClassroomEndpoints
    {
        public const string BaseUrl = "https://classroom.googleapis.com/v1/";

        public static string Courses => BaseUrl + "courses";
        public static string Students(string courseId) => $"{BaseUrl}courses/{courseId}/students";
        public static string CourseWork(string courseId) => $"{BaseUrl}courses/{courseId}/courseWork";
        public static string StudentSubmissions(string courseId, string courseWorkId) => $"{BaseUrl}courses/{courseId}/courseWork/{courseWorkId}/studentSubmissions";
        public static string MyProfile => BaseUrl + "userProfiles/me";
    }
}
