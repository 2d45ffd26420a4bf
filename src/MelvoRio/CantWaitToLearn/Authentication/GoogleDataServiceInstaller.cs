/*
 * Registers the Google data service, its debug tooling and one shared access-token refresher as
 * single instances in the Zenject container.
 */
using UnityEngine;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Authentication
{
    public class GoogleDataServiceInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<AccessTokenRefresher>().AsSingle();
            // NonLazy makes Zenject create these at container start rather than on first request.
            Container.BindInterfacesAndSelfTo<GoogleDataService>().AsSingle().NonLazy();
            Container.BindInterfacesAndSelfTo<GoogleDataService.DebugTooling>().AsSingle().NonLazy();
        }
    }
}
