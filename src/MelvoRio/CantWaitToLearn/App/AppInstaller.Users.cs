using MelvoRio.CantWaitToLearn.User.Controllers;
using MelvoRio.CantWaitToLearn.User.Migration;
using MelvoRio.CantWaitToLearn.User.Providers;
using MelvoRio.CantWaitToLearn.User.Services;

namespace MelvoRio.CantWaitToLearn.App
{
    public partial class AppInstaller
    {
        /// <summary>
        /// The profiles, the signed-in user and progress, shared by every scene. The Login and
        /// registration scenes bind their own UserAuthService and UserManagementService as well.
        /// </summary>
        partial void InstallUsers()
        {
            Container.Bind<IUserDataProvider>().To<UserDataProvider>().AsSingle();
            Container.Bind<ProgressProvider>().AsSingle();
            Container.Bind<IUserService>().To<UserService>().AsSingle();
            Container.Bind<IUserAuthService>().To<UserAuthService>().AsSingle();
            Container.Bind<IUserManagementService>().To<UserManagementService>().AsSingle();
            Container.Bind<AccountBuilder>().AsTransient();
            Container.Bind<UserDataMigrator>().AsSingle();
            Container.Bind<CompressedUserProgressTranslator>().AsSingle();
            Container.BindFactory<PopulateProgressDataCommand, PopulateProgressDataCommand.Factory>();
        }
    }
}
