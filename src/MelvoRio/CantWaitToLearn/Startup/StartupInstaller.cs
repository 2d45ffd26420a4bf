/*
 * Zenject bindings for the start-up scene. Both views are found in the scene hierarchy, and the
 * lock controller is created on a new object when the bindings are installed.
 */
using MelvoRio.CantWaitToLearn.Onboarding;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Startup
{
    /// <summary>
    /// Binds the start-up scene's view and its parental gate.
    /// </summary>
    public class StartupInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<StartupView>().FromComponentInHierarchy().AsSingle();
            Container.Bind<CaregiverLockView>().FromComponentInHierarchy().AsSingle();
            Container.Bind<CaregiverLockController>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();
        }
    }
}
