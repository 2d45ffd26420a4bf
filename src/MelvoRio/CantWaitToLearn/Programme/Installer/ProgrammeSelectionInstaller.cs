/*
 * Sets up programme selection: it creates a ProgrammeController and a CaregiverLockController,
 * each on a new GameObject, and finds their views already in the scene hierarchy. It also binds
 * the RequestProgrammeChangeCommand factory. All four component bindings are single and non-lazy,
 * so they are built along with the container rather than on first use.
 */
using MelvoRio.CantWaitToLearn.Onboarding;
using MelvoRio.CantWaitToLearn.Programme.Controller;
using MelvoRio.CantWaitToLearn.Programme.Model;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Programme.Installer
{
    public class ProgrammeSelectionInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            BindProgrammeSelectionController();
            BindCaregiverLockController();
            BindCommands();
        }
        
        private void BindProgrammeSelectionController()
        {
            Container.Bind<ProgrammeController>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();
            Container.Bind<ProgrammeView>().FromComponentInHierarchy().AsSingle().NonLazy();
        }
        
        private void BindCaregiverLockController()
        {
            // RequestProgrammeChangeCommand resolves this controller from the container only when
            // a caregiver lock may be shown.
            Container.Bind<CaregiverLockController>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();
            Container.Bind<CaregiverLockView>().FromComponentInHierarchy().AsSingle().NonLazy();
        }
        
        private void BindCommands()
        {
            Container.BindFactory<Model.Programme, RequestProgrammeChangeCommand, RequestProgrammeChangeCommand.Factory>().AsSingle();
        }
    }
}
