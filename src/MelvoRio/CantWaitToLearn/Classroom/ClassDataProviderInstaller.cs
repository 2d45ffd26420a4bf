/*
 * Registers ClassDataProvider as a singleton that is created at install time. Both class data
 * repositories and the user data service are also registered as singletons, bound to their
 * interfaces and to themselves. This lets ClassDataProvider.Initialize resolve either concrete
 * repository, and lets Zenject call GCClassDataRepository.Initialize as an IInitializable.
 */
using MelvoRio.CantWaitToLearn.GoogleClassroom.Controller;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Classroom
{
    public class ClassDataProviderInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<ClassDataProvider>().AsSingle().NonLazy();

            Container.BindInterfacesAndSelfTo<GCClassDataRepository>().AsSingle();

            Container.BindInterfacesAndSelfTo<LocalClassDataRepository>().AsSingle();

            Container.BindInterfacesAndSelfTo<GoogleClassroomUserDataService>().AsSingle();
        }
    }
}
