/*
 * Binds the lesson-map scene: the controller as a single instance under its interfaces and own
 * type, the view and page swiper found in the scene hierarchy, and the provider as a single
 * instance.
 */
using MelvoRio.CantWaitToLearn.Shared;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Scenes.GamesPerBuilding
{
    public class GamesPerBuildingInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<GamesPerBuildingController>().AsSingle();
            Container.Bind<IGamesPerBuildingView>().To<GamesPerBuildingView>().FromComponentInHierarchy().AsSingle();
            Container.Bind<IGamesPerBuildingProvider>().To<GamesPerBuildingProvider>().AsSingle();
            Container.Bind<IPageSwiper>().To<PageSwiper>().FromComponentInHierarchy().AsSingle();
        }
    }
}
