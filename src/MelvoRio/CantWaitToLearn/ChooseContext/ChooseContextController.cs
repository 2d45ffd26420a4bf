/*
 * Drives the start screen where the user picks how to enter the app, setting the game context mode
 * and loading the next scene behind the global fade loader. Start initializes both views, gives
 * this controller to ChooseContextView, and hides the loader. Each flow method shows the loader
 * and then awaits a single-scene load, so the loader covers the change of scene. The school flow
 * sets Remote mode and the normal flow sets Local mode. The two registration flows change scene
 * without touching the mode.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using MelvoRio.CantWaitToLearn.Classroom;
using MelvoRio.CantWaitToLearn.App;
using MelvoRio.CantWaitToLearn.User.Services;
using Zenject;
using Syvovo.ScreenTransition;
using MelvoRio.CantWaitToLearn.BuildPipeline;
using MelvoRio.CantWaitToLearn.ChooseContext.Controller;
using MelvoRio.CantWaitToLearn.Onboarding;
using MelvoRio.CantWaitToLearn.UserSelection;
using MelvoRio.CantWaitToLearn.User.Providers;
using MelvoRio.CantWaitToLearn.Utils;

namespace MelvoRio.CantWaitToLearn.ChooseContext
{
    public class ChooseContextController : MonoBehaviour
    {
        [SerializeField]
        private RegisterWidgetView _registerWidgetView;

        [SerializeField]
        private ChooseContextView _chooseContextView;

        [Inject]
        protected IUserService userService;

        [Inject(Id = LoaderInstances.GlobalLoader)]
        protected FadeLoaderView globalLoaderView;

        [Inject]
        protected ZenjectSceneLoader sceneLoader;

        [Inject]
        protected GameContextController gameContextController;

        [Inject]
        protected IUserDataProvider userDataProvider;

        [Inject] private ClassDataProvider classDataProvider;

        [Inject] private CaregiverLockController caregiverLockController;
        [Inject] private FeatureFlags           featureFlags;

        private void Start()
        {
            _registerWidgetView.Initialize();
            // The view calls the registration flows through this reference.
            _chooseContextView.Initialize(this);
            globalLoaderView.HideAsync().Forget();
        }

        /// <summary>
        /// Returns false, so the caregiver lock check in StartSchoolFlow is not run.
        /// </summary>
        private bool ShouldShowCaregiverLockBeforeGoogleLogin()
        {
            return false;
        }

        public async UniTask StartSchoolFlow()
        {
            // Setting the mode also switches the class and user data providers through
            // GameContextController before any scene change.
            gameContextController.SetGameContextMode(GameContextMode.Remote);
            await globalLoaderView.ShowAsync();

            if (ShouldShowCaregiverLockBeforeGoogleLogin())
            {
                var lockResult = await caregiverLockController.RequestLockAndWaitForResult(onlyVerifyIfLocked: true, showResetPasswordScreen: false);
                // Any result other than Correct ends the flow before the scene load.
                if (lockResult != CaregiverLockController.LockResult.Correct)
                {
                    return;
                }
            }
            
            gameContextController.SetGameContextMode(GameContextMode.Remote);
            
            var nextScene = "ClassroomLogin";
            
            await globalLoaderView.ShowAsync();
            await sceneLoader.LoadSceneAsync(nextScene);
        }

        public async UniTask StartNormalFlow()
        {
            gameContextController.SetGameContextMode(GameContextMode.Local);
            await globalLoaderView.ShowAsync();

            // If the stored HasCompletedSetup flag is set, Accounts is loaded; otherwise
            // ContextInformation is loaded.
            if (PlayerPrefsUtils.GetBool(Utils.PlayerPrefBools.HasCompletedSetup))
            {
                await sceneLoader.LoadSceneAsync("Accounts");
            }
            else
            {
                await sceneLoader.LoadSceneAsync("ContextInformation");
            }
        }

        public async UniTask StartRegistrationFlow()
        {
            var nextScene = "StudentRegistration";
            await globalLoaderView.ShowAsync();
            await sceneLoader.LoadSceneAsync(nextScene);
        }

        public async UniTask StartTeacherRegistrationFlow()
        {
            var nextScene = "TeacherRegistration";
            await globalLoaderView.ShowAsync();
            await sceneLoader.LoadSceneAsync(nextScene);
        }
    }
}
