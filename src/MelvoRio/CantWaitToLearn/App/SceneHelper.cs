/*
 * Scene names held as string constants, grouped by flow: app, context choice, classroom, main,
 * gameworld, game, interaction, panel and login scenes.
 */
namespace MelvoRio.CantWaitToLearn.App
{
    public static class SceneHelper
    {
        // App Scenes
        public const string Splash = "Splash";
        public const string Startup = "Startup";
        public const string GameSettings = "GameSettings";
        public const string Celebration = "Celebration";

        // Choose context scenes
        public const string ChooseContext = "ChooseContext";

        // Classroom Flow Scenes
        public const string ClassroomLogin = "ClassroomLogin";
        public const string TeacherRegistration = "TeacherRegistration";
        public const string StudentRegistration = "StudentRegistration";
        public const string UserProfile = "UserProfile";
        public const string ClassroomOnboarding = "ClassroomOnboarding";
        public const string ClassroomSelection = "ClassroomSelection";
        public const string ContextInformation = "ContextInformation";
        public const string Programme = "Programme";

        // Main Flow Scenes
        public const string Onboarding = "Onboarding";

        // Gameworld scenes
        public const string GameworldMath = "GameworldMath";
        /// <summary>
        /// Listed among the gameworld scenes; like most values here, its string is the same as its
        /// name.
        /// </summary>
        public const string AccountEntry = "AccountEntry";
        public const string GameworldReading = "GameworldReading";

        // Game scenes
        public const string OrderedExercise = "Exercise";        
        // Interaction scenes
        public const string InteractionHotspot = "Hotspot";
        /// <summary>
        /// Interaction scene values drop the Interaction prefix, as "Quiz" and "Hotspot" show, and
        /// the OrderedExercise scene above is named "Exercise". Search by the string value to find
        /// the scene.
        /// </summary>
        public const string InteractionQuiz = "Quiz";
        public const string InteractionDragAndDrop = "DragAndDrop";
        public const string InteractionNumberInput = "NumberInput";
        public const string SampleInteraction = "SampleInteraction";
        public const string Mg1000aInteraction = "Mg1000aInteraction";
        /// <summary>
        /// The value is "ARMinigame" with a lowercase g. C# string equality is case-sensitive by
        /// default, so it does not equal "ARMiniGame".
        /// </summary>
        public const string ARMiniGame = "ARMinigame";

        // Panel scenes
        public const string LessonsPanel = "GamesPerBuilding";
        /// <summary>
        /// Panel values differ from their constant names: "Accounts" here, "GamesPerBuilding" for
        /// LessonsPanel and "TeacherSearch" for FindTeacher.
        /// </summary>
        public const string AccountsPanel = "Accounts";
        public const string TeacherTool = "TeacherTool";
        public const string FindTeacher = "TeacherSearch";
        
        // Login scene
        public const string Login = "Login";
        /// <summary>
        /// The value is "RestorePassword", so a search for the constant's name will not match the
        /// scene name.
        /// </summary>
        public const string RequestPasswordReset = "RestorePassword";

    }
}
