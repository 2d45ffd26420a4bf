/*
 * Registers the account entry scene's controller, view and avatar provider as single, eagerly
 * created instances. Each is taken from components already placed in the scene hierarchy, not
 * newly constructed. The Google authentication bindings are then added through a shared helper.
 */
using _UkraineMath.Scripts.AccountEntry.Controller;
using _UkraineMath.Scripts.AccountEntry.View;
using MelvoRio.CantWaitToLearn.Gameworld;
using MelvoRio.CantWaitToLearn.Utils;
using Zenject;

namespace _UkraineMath.Scripts.AccountEntry.Context
{
    public class AccountEntryInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<AccountEntryController>().FromComponentInHierarchy().AsSingle().NonLazy();
            Container.Bind<AccountEntryView>().FromComponentsInHierarchy().AsSingle().NonLazy();
            Container.Bind<AvatarImageProvider>().FromComponentInHierarchy().AsSingle().NonLazy();

            GoogleAuthenticationBindingsInstaller.InstallGoogleAuthenticationBindings(Container, true);
        }
    }
}
