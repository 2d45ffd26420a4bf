/*
 * Binds the content pipeline as singletons: remote configuration and its keys, persistent and
 * remote content with the cache migrator, download mode, the command factories, the download
 * panels and the per-programme providers. Both panels are built here from SceneCatalogue children
 * and bound as ready instances. Configs loaded from Resources fall back to new default assets when
 * missing.
 */
using System.Linq;
using UnityEngine;
using MelvoRio.CantWaitToLearn.Colors;
using MelvoRio.CantWaitToLearn.Content;
using MelvoRio.CantWaitToLearn.DownloadableContent;
using MelvoRio.CantWaitToLearn.DownloadMode;
using MelvoRio.CantWaitToLearn.Exercise;
using MelvoRio.CantWaitToLearn.Gameworld;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.Helper;
using MelvoRio.CantWaitToLearn.LocalDebugContent;
using MelvoRio.CantWaitToLearn.Overworld;
using MelvoRio.CantWaitToLearn.Programme.Controller;
using MelvoRio.CantWaitToLearn.RemoteConfiguration;
using MelvoRio.CantWaitToLearn.RemoteConfiguration.Model;
using MelvoRio.CantWaitToLearn.RemoteContent;
using MelvoRio.CantWaitToLearn.Scenes.GamesPerBuilding;
using MelvoRio.CantWaitToLearn.Startup;
using Polyglot;

namespace MelvoRio.CantWaitToLearn.App
{
    public partial class AppInstaller
    {
        partial void InstallContent()
        {
            Container.Bind<RemoteConfigurationProvider>().AsSingle();
            Container.BindInterfacesAndSelfTo<RemoteConfigurationController>().AsSingle();
            // Resources.Load returns null for a missing asset, so a default instance is created
            // and the binding is never null.
            Container.Bind<IRemoteConfigKeys>().FromInstance(Resources.Load<RemoteConfigKeys>("RemoteConfiguration/RemoteConfigKeys") ?? ScriptableObject.CreateInstance<RemoteConfigKeys>()).AsSingle();
            Container.Bind<LocalDebugContentConfig>().AsSingle();

            Container.Bind<PersistentContentService>().AsSingle();
            // Uses the same fallback as the config keys, here for the content host.
            Container.Bind<RemoteContentHostConfig>().FromInstance(Resources.Load<RemoteContentHostConfig>("RemoteContent/RemoteContentHostConfig") ?? ScriptableObject.CreateInstance<RemoteContentHostConfig>()).AsSingle();
            Container.BindInterfacesAndSelfTo<RemoteContentService>().AsSingle();
            Container.BindInterfacesAndSelfTo<ContentCacheMigrator>().AsSingle();
            Container.Bind<DownloadModeModel>().AsSingle();

            // Each factory lets callers create a fresh, injected command through Factory.Create
            // instead of sharing one instance.
            Container.BindFactory<FetchRemoteContentCommand, FetchRemoteContentCommand.Factory>();
            Container.BindFactory<FetchAppLocalizationCommand, FetchAppLocalizationCommand.Factory>();
            Container.BindFactory<FetchLocalDebugContentComand, FetchLocalDebugContentComand.Factory>();
            Container.BindFactory<LaunchDownloadableContentCommand, LaunchDownloadableContentCommand.Factory>();
            Container.BindFactory<LaunchDownloadModeCommand, LaunchDownloadModeCommand.Factory>();
            Container.BindFactory<ProcessPlacementsCommand, ProcessPlacementsCommand.Factory>();

            // The panel is built once here and bound as a ready instance.
            Container.Bind<DownloadableContentView>().FromInstance(NewDownloadableContentView()).AsSingle();
            // NonLazy creates these two controllers at startup, each on its own GameObject, even
            // if nothing injects them.
            Container.Bind<DownloadableContentController>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();
            Container.Bind<GradeSelectionController>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();
            Container.Bind<DownloadModeView>().FromInstance(NewDownloadModeView()).AsSingle();

            // The per-programme content providers; the resettable ones are also the list that
            // ResetCurrentProgrammeContentCommand resets.
            Container.BindInterfacesAndSelfTo<GradeDataProvider>().AsSingle();
            Container.BindInterfacesAndSelfTo<ExerciseConfigProvider>().AsSingle();
            Container.BindInterfacesAndSelfTo<OverworldConfigProvider>().AsSingle();
            Container.BindInterfacesAndSelfTo<FontProvider>().AsSingle();
            Container.BindInterfacesAndSelfTo<RuntimeColorProvider>().AsSingle();
            // From here on, each provider is created as a component on a new GameObject.
            Container.BindInterfacesAndSelfTo<RewardProvider>().FromNewComponentOnNewGameObject().AsSingle();
            Container.BindInterfacesAndSelfTo<SpritesheetProvider>().FromNewComponentOnNewGameObject().AsSingle();
            Container.BindInterfacesAndSelfTo<GamesPerBuildingImageProvider>().FromNewComponentOnNewGameObject().AsSingle();
            Container.BindInterfacesAndSelfTo<MinorUpgradesImageProvider>().FromNewComponentOnNewGameObject().AsSingle();
            Container.BindInterfacesAndSelfTo<MajorUpgradesImageProvider>().FromNewComponentOnNewGameObject().AsSingle();
            Container.BindInterfacesAndSelfTo<GradeBackgroundsImageProvider>().FromNewComponentOnNewGameObject().AsSingle();
            Container.BindInterfacesAndSelfTo<CharactersImageProvider>().FromNewComponentOnNewGameObject().AsSingle();
            Container.BindInterfacesAndSelfTo<InteractionItemProvider>().FromNewComponentOnNewGameObject().AsSingle();
        }

        /// <summary>The download panel with the flock of its sheep-tapping minigame, as its prefab holds it.</summary>
        private DownloadableContentView NewDownloadableContentView()
        {
            var view = SceneCatalogue.Child<DownloadableContentView>(this, nameof(DownloadableContentView));
            SceneCatalogue.Child<RectTransform>(view.transform.Find("sheepsContainer"), "Sheep");
            // Each pair names a text field of the view and the Polyglot key assigned to it. Both
            // progress texts use the same key.
            foreach (var (text, key) in new[]
            {
                ("downloadSizeText", "download-content-size"), ("downloadSizeConfirmText", "download-content-size-confirm"),
                ("downloadProgrammeTitleText", "download-content-programme-title"), ("downloadSizeProgressText", "download-content-size-progress"),
                ("interactiveDownloadSizeProgressText", "download-content-size-progress"),
            })
                SceneCatalogue.Field<LocalizedTextMeshProUGUI>(view, text).Key = key;
            // The view is not created by the container, so it is queued for injection to get its
            // injected members filled.
            Container.QueueForInject(view);
            return view;
        }

        /// <summary>The download mode panel with one choice per mode, as its prefab holds them.</summary>
        private DownloadModeView NewDownloadModeView()
        {
            var view = SceneCatalogue.Child<DownloadModeView>(this, nameof(DownloadModeView));
            // Creates one radio button per DownloadMode value, each looked up as a child named
            // Mode followed by that value's name.
            var radioButtons = System.Enum.GetValues(typeof(DownloadMode.DownloadMode)).Cast<DownloadMode.DownloadMode>().Select(mode =>
            {
                var radioButton = SceneCatalogue.Child<DownloadModeRadioButton>(view, $"Mode{mode}");
                // Each button is given the mode whose name matched its child.
                radioButton.DownloadMode = mode;
                return radioButton;
            }).ToList();
            // The buttons go into the view's radioButtons field in the order Enum.GetValues
            // returns them.
            SceneCatalogue.Set(view, "radioButtons", radioButtons);
            return view;
        }
    }
}
