/*
 * Holds the app's feature switches, Google OAuth credentials and REST endpoint as a serialized
 * Unity asset, one per stage and optionally per platform, which FeatureFlagsProvider loads and
 * FeatureFlagsInstaller binds for injection. Each private serialized field is exposed through a
 * read-only property, so injected consumers can read the values but not change them, and each
 * carries a DefaultsToEnvironmentVariable attribute naming its environment variable. When no asset
 * loads, the provider creates a bare instance, so the field initializers below become the values
 * in effect.
 */
using UnityEngine;
using Syvovo.Config;

namespace MelvoRio.CantWaitToLearn.BuildPipeline
{
	public sealed class FeatureFlags : ScriptableObject
	{
		// An internal class to ensure we keep track of the environment variables we use via a typo free id's.
		private static class EnvironmentVariables
		{
			/// <summary>
			/// Each constant's value equals its name, so attributes refer to variables through
			/// checked identifiers rather than repeated string literals.
			/// </summary>
			public const string FEATURE_FLAG_UNLOCK_ALL_GAMES = "FEATURE_FLAG_UNLOCK_ALL_GAMES";
			public const string FEATURE_FLAG_SHOW_LESSON_ID_IN_LESSON_LABELS = "FEATURE_FLAG_SHOW_LESSON_ID_IN_LESSON_LABELS";
			
			public const string FEATURE_FLAG_ENABLE_VIDEO_STALLING_DETECTION = "FEATURE_FLAG_ENABLE_VIDEO_STALLING_DETECTION";
			public const string FEATURE_FLAG_ENABLE_GOOGLE_CLASSROOM_INTEGRATION = "FEATURE_FLAG_ENABLE_GOOGLE_CLASSROOM_INTEGRATION";
			public const string FEATURE_FLAG_DEBUG_GOOGLE_CLASSROOM_INTERACTION = "FEATURE_FLAG_DEBUG_GOOGLE_CLASSROOM_INTERACTION";
			public const string GOOGLE_OAUTH_CLIENT_ID = "GOOGLE_OAUTH_CLIENT_ID";
			public const string GOOGLE_OAUTH_CLIENT_SECRET = "GOOGLE_OAUTH_CLIENT_SECRET";
			public const string GOOGLE_OAUTH_REDIRECT_URI = "GOOGLE_OAUTH_REDIRECT_URI";
			
			public const string FEATURE_FLAG_CHECK_FOR_SAVEGAME_DESYNCS = "FEATURE_FLAG_CHECK_FOR_SAVEGAME_DESYNCS";

			public const string ENDPOINT_URL = "ENDPOINT_URL";
		}
		
		[DefaultsToEnvironmentVariable(EnvironmentVariables.FEATURE_FLAG_UNLOCK_ALL_GAMES)]
		[SerializeField] private bool unlockAllGames;

		public bool UnlockAllGames => unlockAllGames;

		[DefaultsToEnvironmentVariable(EnvironmentVariables.FEATURE_FLAG_SHOW_LESSON_ID_IN_LESSON_LABELS)]
		[SerializeField] private bool showLessonIdInLessonLabels;
		
		public bool ShowLessonIdInLessonLabels => showLessonIdInLessonLabels;
		
		[DefaultsToEnvironmentVariable(EnvironmentVariables.FEATURE_FLAG_ENABLE_VIDEO_STALLING_DETECTION)]
		[SerializeField] private bool enableVideoStallingDetection;
		
		public bool EnableVideoStallingDetection => enableVideoStallingDetection;
		
		
		/// <summary>
		/// The only flag initialized to true: a bare instance created when no asset is found has
		/// Classroom integration on and every other switch off.
		/// </summary>
		[DefaultsToEnvironmentVariable(EnvironmentVariables.FEATURE_FLAG_ENABLE_GOOGLE_CLASSROOM_INTEGRATION)]
		[SerializeField] private bool enableGoogleClassroomIntegration = true;
		
		public bool EnableGoogleClassroomIntegration => enableGoogleClassroomIntegration;
		
		[DefaultsToEnvironmentVariable(EnvironmentVariables.FEATURE_FLAG_DEBUG_GOOGLE_CLASSROOM_INTERACTION)]
		[SerializeField] private bool debugGoogleClassroomInteraction;
		
		public bool DebugGoogleClassroomInteraction => debugGoogleClassroomInteraction;
		
		[DefaultsToEnvironmentVariable(EnvironmentVariables.GOOGLE_OAUTH_CLIENT_ID)]
		[SerializeField] private string googleOauthClientId = "YOUR_GOOGLE_OAUTH_CLIENT_ID";
		
		public string GoogleOauthClientId => googleOauthClientId;
		
		/// <summary>
		/// Read only by the standalone controller's authorization-code configuration; the mobile
		/// web-view flow is given the client id and redirect URI but not the secret.
		/// </summary>
		[DefaultsToEnvironmentVariable(EnvironmentVariables.GOOGLE_OAUTH_CLIENT_SECRET)]
		[SerializeField] private string googleOauthClientSecret = "YOUR_GOOGLE_OAUTH_CLIENT_SECRET";
		
		public string GoogleOauthClientSecret => googleOauthClientSecret;
		
		
		/// <summary>
		/// Both controllers pass this value as their OAuth redirect URI.
		/// </summary>
		[DefaultsToEnvironmentVariable(EnvironmentVariables.GOOGLE_OAUTH_REDIRECT_URI)]
		[SerializeField] private string googleOauthRedirectUri = "http://127.0.0.1:2985";
		
		public string GoogleOauthRedirectUri => googleOauthRedirectUri;

		[DefaultsToEnvironmentVariable(EnvironmentVariables.FEATURE_FLAG_CHECK_FOR_SAVEGAME_DESYNCS)]
		[SerializeField] private bool checkForSavegameDesyncs;

		public bool CheckForSavegameDesyncs => checkForSavegameDesyncs;
		
		[DefaultsToEnvironmentVariable(EnvironmentVariables.ENDPOINT_URL)]
		[SerializeField] private string endpointUrl = "https://restapi.example/";
		
		public string EndpointUrl => endpointUrl;
		
	}
}
