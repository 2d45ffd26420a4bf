namespace MelvoRio.CantWaitToLearn.Authentication.Data
{
    /// <summary>
    /// Where the Google data service keeps its objects in blob storage: one container per kind,
    /// files named by the classroom ids.
    /// </summary>
    public static class GoogleDataStorage
    {
        public const string ClassConfigContainer = "class-configs";
        public const string UserProfileContainer = "user-profiles";
        public const string UserProgressContainer = "user-progress";

        public static string ClassConfigFile(string courseId) => $"{courseId}_config.json";
        public static string UserProfileFile(string userId) => $"{userId}_profile.json";
        public static string UserProgressFile(string userId, string programmeId, string classId) => $"{classId}_{userId}_{programmeId}_progress.json";
    }
}
