/*
 * String constants for analytics names: screen names in the nested Screens class, snake_case user
 * property keys, and snake_case event names.
 */
namespace MelvoRio.CantWaitToLearn.Analytics
{
    public static class AnalyticsHelper
    {
        /// <summary>
        /// Each screen name uses the same PascalCase text as its identifier, unlike the snake_case
        /// keys and events below.
        /// </summary>
        public static class Screens
        {
            public const string Startup = "Startup";
            public const string Onboarding = "Onboarding";
            public const string ConfigureName = "ConfigureName";
            public const string ConfigureGroup = "ConfigureGroup";
            public const string Overworld = "Overworld";
            public const string Neighborhood = "Neighborhood";
            public const string RegisterPopup = "RegisterPopup";
            public const string RegisterGetParent = "RegisterGetParent";
            public const string RegisterWelcome = "RegisterWelcome";
            public const string RegisterInfo = "RegisterInfo";
            public const string RegisterEmail = "RegisterEmail";
            public const string RegisterPreferences = "RegisterPreferences";
            public const string RegisterChildResume = "RegisterChildResume";
            public const string RegisterChildComplete = "RegisterChildComplete";
            public const string OrderedExercise = "OrderedExercise";
            public const string BossExercise = "BossExercise";
            public const string BonusExercise = "BonusExercise";
            public const string ARMiniGame = "ARMiniGame";
        }

        /// <summary>
        /// User property keys. Only the string value leaves the code, so renaming a constant keeps
        /// the key, while editing the string gives a new key.
        /// </summary>
        public const string AppStageUserProperty = "app_stage";
        public const string AppReleaseUserProperty = "app_release";
        public const string AppVersionUserProperty = "app_version";
        /// <summary>
        /// The total score key is "no_of_stars", and the exercise and neighborhood keys use
        /// "cleared", so the value does not match the constant name.
        /// </summary>
        public const string TotalScoreUserProperty = "no_of_stars";
        public const string ExerciseCompletedUserProperty = "exercises_cleared";
        public const string NeighborhoodsCompletedUserProperty = "neighborhoods_cleared";

        /// <summary>
        /// Event names. As public const fields, their values are copied into callers when those
        /// callers compile, so code in other assemblies keeps the old value until it is rebuilt.
        /// </summary>
        public const string ExerciseStartedEvent = "exercise_started";
        public const string ExerciseEndedEvent = "exercise_ended";
        public const string QuestionAnsweredEvent = "question_answered";
        public const string ParentRegisteredEvent = "parent_registered";
        public const string BonusMissionStartedEvent = "bonus_mission_started";
        public const string BonusMissionCompletedEvent = "bonus_mission_completed";
        public const string ArMissionStartedEvent = "ar_mission_started";
        public const string ArMissionEndedEvent = "ar_mission_ended";
    }
}
