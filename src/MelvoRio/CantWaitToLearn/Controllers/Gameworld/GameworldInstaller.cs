/*
 * Resolves each listed HUD, modal, caregiver-lock and reading type to a component found in the
 * scene hierarchy. Each is shared as one instance across the injections in this scene's container.
 */
using MelvoRio.CantWaitToLearn.Controllers.Gameworld.Reading;
using MelvoRio.CantWaitToLearn.Gameworld.Reading;
using MelvoRio.CantWaitToLearn.HUD;
using MelvoRio.CantWaitToLearn.HUD.Modals;
using MelvoRio.CantWaitToLearn.Onboarding;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Gameworld
{
    /// <summary>
    /// Binds a game world scene's HUD and world views.
    /// </summary>
    public class GameworldInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<HUDController>().FromComponentInHierarchy().AsSingle();
            Container.Bind<HUDView>().FromComponentInHierarchy().AsSingle();
            Container.Bind<SettingsModal>().FromComponentInHierarchy().AsSingle();
            Container.Bind<NotificationDialog>().FromComponentInHierarchy().AsSingle();
            Container.Bind<CaregiverLockView>().FromComponentInHierarchy().AsSingle();
            Container.Bind<CaregiverLockController>().FromComponentInHierarchy().AsSingle();
            // The reading controller bound here is itself injected with the HUDController bound
            // above.
            Container.Bind<GameworldReadingController>().FromComponentInHierarchy().AsSingle();
            Container.Bind<MajorUpgradeReadingView>().FromComponentInHierarchy().AsSingle();
        }
    }
}
