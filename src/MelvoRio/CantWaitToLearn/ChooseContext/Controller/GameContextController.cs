/*
 * Installs SaveManager and GameContextController as eagerly created singletons and tracks whether
 * the game runs in Remote (classroom) or Local mode. SetGameContextMode stores the mode and passes
 * it to both the class data provider and the user data provider, so the two follow the same mode.
 */
using System;
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.Classroom;
using MelvoRio.CantWaitToLearn.User.Providers;
using Zenject;
using ALVERIX;

namespace MelvoRio.CantWaitToLearn.ChooseContext.Controller
{
    public class GameContextInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<SaveManager>().AsSingle().NonLazy();
            Container.Bind<GameContextController>().AsSingle().NonLazy();
        }
    }
    
    public class GameContextController
    {
        [Inject] private readonly ClassDataProvider classDataProvider;
        [Inject] private readonly IUserDataProvider userDataProvider;
        
        /// <summary>
        /// Starts as Remote, so IsInClassroomMode is true until Local is set.
        /// </summary>
        public GameContextMode Mode                { get; set; } = GameContextMode.Remote;
        public bool            IsInClassroomMode => Mode == GameContextMode.Remote;

        
        public void SetGameContextMode(GameContextMode contextMode)
        {
            Mode = contextMode;

            SwitchClassDataProvider(contextMode);
            // This switch is started but not awaited, so the method can return before the user
            // data provider has finished changing.
            SwitchUserDataProvider(contextMode).Forget();
        }

        public async UniTask SwitchUserDataProvider(GameContextMode contextMode)
        {
            await userDataProvider.SwitchProviderType(contextMode);
        }

        public void SwitchClassDataProvider(GameContextMode contextMode)
        {
            classDataProvider.Initialize(contextMode);
        }
    }
}
