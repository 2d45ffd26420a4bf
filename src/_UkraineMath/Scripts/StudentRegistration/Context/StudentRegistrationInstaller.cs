/*
 * Registers the student registration scene's dependencies with Zenject. The user management and
 * auth services are created new as single instances. The process controller and two views are
 * taken from components already in the scene hierarchy. The caregiver lock controller is created
 * on a new GameObject.
 */
using _UkraineMath.Scripts.StudentRegistration.Controller;
using _UkraineMath.Scripts.StudentRegistration.View.SelectStudyProgramm;
using MelvoRio.CantWaitToLearn.Onboarding;
using MelvoRio.CantWaitToLearn.User.Services;
using Zenject;

namespace _UkraineMath.Scripts.StudentRegistration.Context
{
    public class StudentRegistrationInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            // NonLazy makes the container build these when it installs, not on first injection;
            // the two view bindings below lack it and resolve on demand.
            Container.Bind<UserManagementService>().FromNew().AsSingle().NonLazy();
            Container.Bind<UserAuthService>().FromNew().AsSingle().NonLazy();
            Container.Bind<StudentRegistrationProcessController>().FromComponentInHierarchy().AsSingle().NonLazy();
            Container.Bind<CaregiverLockController>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();
            Container.Bind<CaregiverLockView>().FromComponentInHierarchy().AsSingle();
            Container.Bind<DownloadContentPanel>().FromComponentInHierarchy().AsSingle();
        }
    }
}
