/*
 * A Zenject installer that adds the Google authentication bindings and binds the scene's
 * AccountSelectionController as an eagerly created singleton.
 */
using UnityEngine;
using MelvoRio.CantWaitToLearn.Utils;
using Zenject;

namespace MelvoRio.CantWaitToLearn.UserSelection.Context
{
    public class AccountSelectionContext : MonoInstaller
    {
        public override void InstallBindings()
        {
            GoogleAuthenticationBindingsInstaller.InstallGoogleAuthenticationBindings(Container, true);

            // NonLazy makes Zenject resolve the controller when bindings are installed, not on
            // first request.
            Container.Bind<AccountSelectionController>().FromComponentInHierarchy().AsSingle().NonLazy();
        }
    }
}
