/*
 * Registers the Azure container storage service as an eagerly created singleton and binds its
 * settings, loaded from Resources under a path that embeds the current app stage name.
 */
using Zenject;
using MelvoRio.CantWaitToLearn.BuildPipeline;
using UnityEngine;
using Syvovo.Stage;

namespace MelvoRio.CantWaitToLearn.Storage
{
	public class AzureServiceInstaller : MonoInstaller
	{
		protected const string SettingsPath = "AzureContainerStorage/AzureContainerStorageSettings-{0}";

		[Inject]
		protected AppStage appStage;

		public override void InstallBindings()
		{
			Container
				.BindInterfacesAndSelfTo<AzureContainerStorageService>()
				.AsSingle()
				.NonLazy();

			var settingsResourcePath = GetSettingsResourcesPath(appStage.Stage);

			// When no asset exists at that path, a new instance with the class's default field
			// values is bound instead.
			var settings = Resources.Load<AzureContainerStorageSettings>(settingsResourcePath) 
				?? AzureContainerStorageSettings.CreateInstance<AzureContainerStorageSettings>();

			Container.BindInstance<IAzureContainerStorageSettings>(settings);
		}
		
		protected string GetSettingsResourcesPath(AppStage.Environment stage)
		{
			return string.Format(SettingsPath, stage.ToString());
		}
	}
}
