/*
 * Binds the NotificationDialog and UserProfileController components already in the scene as single
 * instances, resolved eagerly at install time because of NonLazy.
 */
using _UkraineMath.Scripts.UserProfile.Controller;
using Zenject;

namespace _UkraineMath.Scripts.UserProfile.Context
{
    public class UserProfileInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<NotificationDialog>().FromComponentInHierarchy().AsSingle().NonLazy();
            Container.Bind<UserProfileController>().FromComponentInHierarchy().AsSingle().NonLazy();

        }
    }
}
