/*
 * Binds the user auth and user management service interfaces to their implementations as single
 * instances, created eagerly when the scene is installed.
 */
using UnityEngine;
using MelvoRio.CantWaitToLearn.User.Services;
using Zenject;

namespace _UkraineMath.Scripts.Login.Context
{
    public class LoginInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<IUserAuthService>().To<UserAuthService>().AsSingle().NonLazy();
            Container.Bind<IUserManagementService>().To<UserManagementService>().AsSingle().NonLazy();
        }
    }
}
