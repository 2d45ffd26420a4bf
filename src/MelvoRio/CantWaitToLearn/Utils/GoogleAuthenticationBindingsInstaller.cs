using MelvoRio.CantWaitToLearn.Authentication;
using UnityEngine;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Utils
{
    /// <summary>
    /// Binds the Google sign-in controller for the platform (the web-view flow on mobile, the
    /// system browser elsewhere) as the abstract controller and as an initializable.
    /// </summary>
    public static class GoogleAuthenticationBindingsInstaller
    {
        /// <param name="nonLazy">Creates the mobile web-view flow with the container (scenes that
        /// show a sign-in button) instead of on first use.</param>
        public static void InstallGoogleAuthenticationBindings(DiContainer container, bool nonLazy)
        {
            AbstractGoogleAuthenticationController controller;
            if (Application.isMobilePlatform)
            {
                var flow = container.Bind<UniWebViewAuthenticationFlowGoogle>().FromNewComponentOnNewGameObject().AsSingle();
                if (nonLazy) flow.NonLazy();
                controller = new MobileGoogleAuthenticationController();
            }
            else
            {
                controller = new StandaloneGoogleAuthenticationController();
            }

            container.QueueForInject(controller);
            container.Bind<AbstractGoogleAuthenticationController>().FromInstance(controller);
            container.Bind<IInitializable>().FromInstance(controller);
        }
    }
}
