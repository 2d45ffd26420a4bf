/*
 * Binds the core services the other parts use: event dispatcher, global loader, audio,
 * localization, version, stage, demo mode, analytics, frame throttling and screen sleep.
 */
using ALVERIX.Utils;
using MelvoRio.CantWaitToLearn.Analytics;
using MelvoRio.CantWaitToLearn.Audio;
using MelvoRio.CantWaitToLearn.Localization;
using Syvovo.Demo;
using Syvovo.Events;
using Syvovo.ScreenTransition;
using Syvovo.Stage;
using Syvovo.Version;

namespace MelvoRio.CantWaitToLearn.App
{
    public partial class AppInstaller
    {
        partial void InstallFoundation()
        {
            Container.Bind<IEventDispatcher>().To<EventDispatcher>().AsSingle();
            // WithId makes this loader resolvable by the LoaderInstances.GlobalLoader id. NonLazy
            // creates it at startup.
            Container.Bind<FadeLoaderView>().WithId(LoaderInstances.GlobalLoader).FromNewComponentOnNewGameObject().AsSingle().NonLazy();
            Container.Bind<AudioController>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();
            Container.Bind<LocalizationProvider>().AsSingle();
            Container.BindInstance(AppVersion.Load());
            Container.BindInstance(AppStage.GetAppStage());
            Container.BindInstance(DemoMode.Load());
            // NonLazy creates the service at startup, so its Initialize subscribes to screen
            // events even if nothing injects it.
            Container.BindInterfacesAndSelfTo<TrackingService>().AsSingle().NonLazy();
            // Bound with its interfaces, so Zenject calls Tick on it every frame as an ITickable.
            Container.BindInterfacesAndSelfTo<FrameThrottler>().AsSingle();
            Container.Bind<AppScreenService>().AsSingle();
        }
    }
}
