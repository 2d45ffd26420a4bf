/*
 * Registers the teacher registration scene's dependencies in the Zenject container as singletons.
 * The two user services are constructed fresh, the process controller and views are found in the
 * scene hierarchy, and the lock controller gets its own new GameObject.
 */
using _UkraineMath.Scripts.StudentRegistration.View.SelectStudyProgramm;
using UnityEngine;
using _UkraineMath.Scripts.TeacherRegistration.Controller;
using MelvoRio.CantWaitToLearn.Onboarding;
using MelvoRio.CantWaitToLearn.User.Services;
using Zenject;

namespace _UkraineMath.Scripts.TeacherRegistration.Context
{
    public class TeacherRegistrationInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<UserManagementService>().FromNew().AsSingle().NonLazy();
            Container.Bind<UserAuthService>().FromNew().AsSingle().NonLazy();
            Container.Bind<TeacherRegistrationProcessController>().FromComponentInHierarchy().AsSingle().NonLazy();
            
            Container.Bind<CaregiverLockController>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();
            Container.Bind<CaregiverLockView>().FromComponentInHierarchy().AsSingle();       
            // The true flag lets the hierarchy search include inactive objects.
            Container.Bind<DownloadContentPanel>().FromComponentInHierarchy(true).AsSingle();
        }
    }
}
