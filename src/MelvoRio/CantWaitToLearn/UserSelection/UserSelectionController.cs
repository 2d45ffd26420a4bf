/*
 * Drives the user-selection screen. On Start it connects to the view's account, new-account and
 * avatar-confirm events, loads all profiles into the view, and then hides the global loader.
 * Picking an account without an avatar first opens avatar selection and waits on a completion
 * source until the confirm button finishes it. After that it logs in, shows the loader, and loads
 * the Programme scene. Choosing a new account loads Onboarding, and Back loads ChooseContext, each
 * behind the loader.
 */
using System;
using Cysharp.Threading.Tasks;
using Syvovo.ScreenTransition;
using UniRx;
using MelvoRio.CantWaitToLearn.App;
using MelvoRio.CantWaitToLearn.Onboarding;
using MelvoRio.CantWaitToLearn.User.Models;
using MelvoRio.CantWaitToLearn.User.Providers;
using MelvoRio.CantWaitToLearn.User.Services;
using Zenject;

namespace MelvoRio.CantWaitToLearn.UserSelection
{
    public class UserSelectionController : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// A new source is created for each avatar wait and finished by AvatarSelected, which hands
        /// control back to OnAccountSelectedAsync.
        /// </summary>
        private UniTaskCompletionSource<bool> avatarSelectionComplete;
        [Inject] private IUserDataProvider userDataProvider;

        [Inject] private IUserSelectionView userSelectionView;

        [Inject(Id = LoaderInstances.GlobalLoader)]
        protected FadeLoaderView globalLoaderView;

        [Inject] protected ZenjectSceneLoader sceneLoader;

        [Inject] private IUserService userService;
        [Inject] private IUserAuthService userAuthService;
        [Inject] private AvatarSelectionView avatarView;

        private UniTask WaitForAvatarSelection()
        {
            avatarSelectionComplete = new UniTaskCompletionSource<bool>();
            return avatarSelectionComplete.Task;
        }

        private async UniTaskVoid Start()
        {
            Subscribe();
            // The handlers are attached before the profiles load, so every card the view creates
            // later reports back to this controller.
            userSelectionView.OnAccount += OnAccountSelected;
            userSelectionView.OnNewAccount += OnNewAccountSelected;
            avatarView.ConfirmButtonClicked += AvatarSelected;

            await UniTask.DelayFrame(1, PlayerLoopTiming.Update);
            var profiles = await userDataProvider.GetAllProfiles();

            userSelectionView.Initialize(profiles);

            await globalLoaderView.HideAsync();
        }

        private void Subscribe()
        {
            // AddTo(this) disposes the subscription when this component is destroyed.
            userSelectionView.BackButton.OnClickAsObservable().Subscribe(_ =>
            {
                userSelectionView.BackButton.GetComponent<ButtonPosNegFeedback>()
                    .PositiveFeedback(false, 1.1f).Forget();
                GoBack().Forget();
            }).AddTo(this);
        }

        private void OnDestroy()
        {
            userSelectionView.OnAccount -= OnAccountSelected;
            userSelectionView.OnNewAccount -= OnNewAccountSelected;
        }

        private void OnAccountSelected(Guid id)
        {
            // Forget runs the async flow without awaiting it, so the view's event call returns at
            // once.
            OnAccountSelectedAsync(id).Forget();
        }

        private async UniTask OnAccountSelectedAsync(Guid id)
        {
            var profile = userDataProvider.GetUserProfileByPlayerGuid(id);

            // If the user does not have an avatar selected, show the avatar selection.
            if (profile.PlayerAvatarId.Value == null)
            {
                // Show the new view with the confirm button
                userSelectionView.ShowAvatarSelection(id, userDataProvider, userService);

                // Wait until the user has selected an avatar and confirmed it.
                await WaitForAvatarSelection();
            }

            // Hide the current view and go to the next view
            await userAuthService.Login(id);
            // The loader is shown only after login finishes, and it covers the scene switch.
            await globalLoaderView.ShowAsync();
            await sceneLoader.LoadSceneAsync("Programme");
        }


        private void OnNewAccountSelected()
        {
            OnNewAccountSelectedAsync().Forget();
        }

        private async UniTask OnNewAccountSelectedAsync()
        {
            await globalLoaderView.ShowAsync();
            await sceneLoader.LoadSceneAsync("Onboarding");
        }

        public async UniTask GoBack()
        {
            await globalLoaderView.ShowAsync();
            await sceneLoader.LoadSceneAsync("ChooseContext");
        }

        public void AvatarSelected(Guid guid)
        {
            // TrySetResult does not throw if the task is already finished, so a second confirm
            // press has no effect.
            avatarSelectionComplete.TrySetResult(true);
        }
    }
}
