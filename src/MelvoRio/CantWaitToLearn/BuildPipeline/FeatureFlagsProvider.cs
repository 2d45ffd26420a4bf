using Syvovo.Stage;
using Syvovo.Utils;
using UnityEngine;

namespace MelvoRio.CantWaitToLearn.BuildPipeline
{
	/// <summary>
	/// Chooses the FeatureFlags asset for the current app stage, preferring a platform-specific
	/// asset over the stage-wide one.
	/// </summary>
	public class FeatureFlagsProvider : ScriptableObject
	{
		private static string ConfigFileLocationTemplate => "Resources/FeatureFlags/FeatureFlags-{0}.asset";
		/// <summary>
		/// The asset file templates must match the Resources path templates below once "Resources/"
		/// and ".asset" are removed.
		/// </summary>
		private static string PlatformSpecificConfigFileLocationTemplate => "Resources/FeatureFlags/FeatureFlags-{0}-{1}.asset";
		
		private const string ConfigResourcesPathTemplate = "FeatureFlags/FeatureFlags-{0}";
		private const string PlatformSpecificConfigResourcesPathTemplate = "FeatureFlags/FeatureFlags-{0}-{1}";

		private readonly AppStage appStage;
		private readonly FeatureFlags config;

		public FeatureFlagsProvider() 
		{
			appStage = AppStage.GetAppStage();

			// config is readonly and still null at this point, so Load always runs in the
			// constructor.
			if (config == null)
			{
				config = Load();
			}
			
		}
		
		public FeatureFlags Resolve()
		{
			return config;
		}
		
		private FeatureFlags Load()
		{
			// Lookup order: stage plus platform, then stage only, then a fresh instance carrying
			// the field defaults, so this never returns null.
			return LoadPlatformSpecificScriptableObject() ?? LoadEnvironmentScriptableObject() ?? CreateInstance<FeatureFlags>();
		}

		private FeatureFlags LoadPlatformSpecificScriptableObject()
		{
			return Resources.Load<FeatureFlags>(GetConfigResourcesPath(appStage.Stage, Application.platform));
		}
		
		private FeatureFlags LoadEnvironmentScriptableObject()
		{
			return Resources.Load<FeatureFlags>(GetConfigResourcesPath(appStage.Stage));
		}

		/// <summary>
		/// Generates the config file path in Unity's resources format.
		/// </summary>
		/// <param name="stage">Determines the config file name within Resources/FeatureFlags</param>
		/// <returns>The path to the config file in Unity's resources format.</returns>
		public static string GetConfigResourcesPath(AppStage.Environment stage)
		{
			return string.Format(ConfigResourcesPathTemplate, stage);
		}
		
		/// <summary>
		/// Generates the platform-specific config file path in Unity's resources format.
		/// </summary>
		/// <param name="stage">Determines the config file name within Resources/FeatureFlags</param>
		/// <param name="platform">The platform for which to get the config file name.</param>
		/// <returns>The path to the config file in Unity's resources format.</returns>
		public static string GetConfigResourcesPath(AppStage.Environment stage, RuntimePlatform platform)
		{
			// Both values are formatted by name, e.g. a stage and RuntimePlatform.Android give
			// "FeatureFlags/FeatureFlags-{stage}-Android".
			return string.Format(PlatformSpecificConfigResourcesPathTemplate, stage, platform);
		}
		
		/// <summary>
		/// Generates the file path relative to project root.
		/// </summary>
		/// <param name="stage">Determines the config file name within Resources/FeatureFlags</param>
		/// <returns>The path to the config file in relative to project root.</returns>
		public static string GetConfigFilePath(AppStage.Environment stage)
		{
			return string.Format(ConfigFileLocationTemplate, stage);
		}
		
		/// <summary>
		/// Generates the platform-specific config file path relative to project root.
		/// </summary>
		/// <param name="stage">Determines the config file name within Resources/FeatureFlags</param>
		/// <param name="platformName">The platform name.</param>
		/// <returns>The path to the config file relative to project root.</returns>
		public static string GetConfigFilePath(AppStage.Environment stage, string platformName)
		{
			return string.Format(PlatformSpecificConfigFileLocationTemplate, stage, platformName);
		}
		
		/// <summary>
		/// Gets the full path to the FeatureFlags asset file in the project
		/// </summary>
		/// <param name="stage">The environment stage to get the path for</param>
		/// <returns>The full path to the FeatureFlags asset file in the project or null</returns>
		public static string GetFeatureFlagAssetPath(AppStage.Environment stage)
		{
			// Settings must be initialised before the path resolver is called.
			SyvovoLibHelper.EnsureSettingsInitialized();

			return SyvovoLibHelper.ResolveLocalSettingsPath(GetConfigFilePath(stage));
		}
		
		/// <summary>
		/// Gets the full path to the FeatureFlags asset file in the project
		/// </summary>
		/// <param name="stage">The environment stage to get the path for</param>
		/// <param name="platformName">The platform name</param>
		/// <returns>The full path to the FeatureFlags asset file in the project or null</returns>
		public static string GetPlatformSpecificFeatureFlagAssetPath(AppStage.Environment stage, string platformName)
		{
			SyvovoLibHelper.EnsureSettingsInitialized();

			return SyvovoLibHelper.ResolveLocalSettingsPath(GetConfigFilePath(stage, platformName));
		}
		
	}
}
