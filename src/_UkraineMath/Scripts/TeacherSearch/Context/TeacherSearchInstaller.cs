/*
 * Registers the teacher search scene's dependencies in Zenject: the optional view model, a single
 * remote search service, the controller found in the scene, and the caregiver lock pieces used for
 * the parental gate.
 */
using _UkraineMath.Scripts.TeacherSearch.Controller;
using _UkraineMath.Scripts.TeacherSearch.Model;
using _UkraineMath.Scripts.TeacherSearch.Service;
using MelvoRio.CantWaitToLearn.Onboarding;
using Zenject;

namespace _UkraineMath.Scripts.TeacherSearch.Context
{
    public class TeacherSearchInstaller : MonoInstaller
    {
        [InjectOptional]
        private TeacherSearchViewModel _model;

        public override void InstallBindings()
        {
            Container.BindInstance(_model);
            // NonLazy creates the service when the container starts, not on first injection.
            Container.Bind<ITeacherSearchService>().To<RemoteTeacherSearchService>().AsSingle().NonLazy();

            Container.Bind<TeacherSearchController>().FromComponentInHierarchy().AsSingle().NonLazy();

            Container.Bind<CaregiverLockController>().FromNewComponentOnNewGameObject().AsSingle().NonLazy();
            Container.Bind<CaregiverLockView>().FromComponentInHierarchy().AsSingle();
        }
    }
}
