/*
 * Drives the login screen. It sends the form to the remote repository and shows either the
 * server's error or a fixed generic message in a hint. On success it fetches the user's id with
 * the returned token and downloads missing grade content. It then reuses a local profile with the
 * same email, or builds one from remote data and copies remote progress into it, before loading
 * the account entry scene. Start must run before Login, because it creates the content downloader
 * that Login uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using _UkraineMath.Scripts.Login.Model;
using _UkraineMath.Scripts.Login.View;
using _UkraineMath.Scripts.Remote.User;
using _UkraineMath.Scripts.StudentRegistration.Controller;
using Syvovo.ScreenTransition;
using UnityEngine;
using Zenject;
using MelvoRio.CantWaitToLearn.App;
using MelvoRio.CantWaitToLearn.ChooseContext.Controller;
using MelvoRio.CantWaitToLearn.User.Providers;
using MelvoRio.CantWaitToLearn.User.Services;
using MelvoRio.CantWaitToLearn.Utils.GameContent;
using _UkraineMath.Scripts.ThirdPartyServices.RestSharpHttpClient.Types;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.User.Models;

namespace _UkraineMath.Scripts.Login.Controller
{
    public class LoginController : MonoBehaviour
    {
        [Inject] protected IRemoteRepository _remoteRepository;
        [Inject] protected IUserDataProvider _userDataProvider;
        [Inject] protected GameContextController gameContextController;
        [Inject] protected IUserManagementService _userManagementService;
        [Inject] private IUserAuthService userAuthService;
        [Inject(Id = LoaderInstances.GlobalLoader)] protected FadeLoaderView globalLoaderView;
        [Inject] protected ZenjectSceneLoader sceneLoader;
    
        [Inject] private ProgrammeLibrary programmeLibrary;
    
        [SerializeField] private ErrorPanel _errorPanel;
        [SerializeField] private FormView _formView;
        [SerializeField] private ValidationHint LoginHint;
        [SerializeField] private NotificationDialog _notification;
        private MissingGameContentDownloader _missingContentDownloader;
        [Inject] private readonly IUserDataProvider userDataProvider;
        [Inject] private readonly DiContainer diContainer;

    
        /// <summary>
        /// Builds the downloader from the injected container and the notification dialog, hands
        /// this controller to the form, and hides the global loader without awaiting it.
        /// </summary>
        public void Start()
        {
            _missingContentDownloader = new MissingGameContentDownloader(diContainer, _notification);
            _formView.Initialize(this);
            globalLoaderView.HideAsync().Forget();
        }
    
        public async UniTask Login(LoginFormModel model)
        {
            LoginHint.Hide();
            ApiResponse<LoginResponseDto> response = await _remoteRepository.Login(model);

            // A null response gets a fixed generic message, and an error response shows the
            // server's own message; both return before the loader is shown.
            if (response == null)
            {
                LoginHint.SetHeaderText("Виникла помилка");
                LoginHint.Show();
                return;
            }
    
            if (response.Error != null)
            {
                LoginHint.SetHeaderText(response.Error.ErrorMessage);
                LoginHint.Show();
                return;
            }
    
            // The loader covers the screen from here through the uuid lookup, the downloads and
            // the scene load.
            await globalLoaderView.ShowWithDelayAsync(0.1f);

            RemoteUserUuidDTO uuidCarrier = await _remoteRepository.GetUserUuid(response.Data.token);
            // Guid.Parse throws a FormatException if the uuid string is not a valid GUID.
            Guid remoteUserGuid = Guid.Parse(uuidCarrier.uuid);
            var contentDownloadResult = await _missingContentDownloader.DownloadMissingGrades(remoteUserGuid);
            // If the grade download fails, no login is done, and the entry scene is chosen by how
            // many local profiles exist.
            if (!contentDownloadResult)
            {
                await LoadEntryScene();
                Debug.LogWarning($"Content download failed.");
                return;
            }

            var loadedUserProfileData = await _userDataProvider.GetAllProfiles();
            // Profiles match only by exact, case-sensitive equality of the stored email with the
            // typed one.
            var matchedProfile = loadedUserProfileData.Values.FirstOrDefault(p => p.PlayerMail.Value == model.Email);

            // With no local match, the remote user and profile are fetched and a local user is
            // created from them. Only then is the login done, remote progress copied in and the
            // context set to Remote.
            if (matchedProfile == null)
            {
                RemoteUserDTO remoteUser = await _remoteRepository.GetUser(remoteUserGuid);
                RemoteProfileDTO remoteProfile = await _remoteRepository.GetUserProfile(remoteUserGuid);
                await _userManagementService.CreateLocalUserFromRemoteData(remoteUser, remoteProfile);
                await userAuthService.Login(remoteUserGuid);
                await SyncUserProgressAsync(remoteUserGuid);
                gameContextController.SetGameContextMode(GameContextMode.Remote);
            }
            else
            {
                await userAuthService.Login(remoteUserGuid);
            }
    
            await sceneLoader.LoadSceneAsync("AccountEntry");
        }

        /// <summary>
        /// Loads ChooseContext when there are no local profiles, otherwise Accounts.
        /// </summary>
        public async UniTask LoadEntryScene()
        {
            var result = await userDataProvider.GetAllProfiles();
            if (result.Count == 0)
            {
                await sceneLoader.LoadSceneAsync("ChooseContext");
            }
            else
            {
                await sceneLoader.LoadSceneAsync("Accounts");
            }
        }

        /// <summary>
        /// Requests progress for each programme in the library one after another, skipping any
        /// programme whose remote progress is null.
        /// </summary>
        private async UniTask SyncUserProgressAsync(Guid remoteUserGuid)
        {
            foreach (var programme in programmeLibrary.Programmes)
            {
                var remoteProgress = await _remoteRepository.GetUserProgress(remoteUserGuid, programme);
                if (remoteProgress != null)
                {
                    await _userDataProvider.SetUserProgress(remoteUserGuid, remoteProgress, programme);
                }
            }
        }
    
        public void ShowErrorPanel(List<string> validatorErrorMessage)
        {
            _errorPanel.Hide();
            _errorPanel.Show(validatorErrorMessage);
        }

        public void HideErrorPanel()
        {
            _errorPanel.Hide();
        }
    
        public void MoveToPasswordResetScene()
        {
            // The scene load starts in the callback after the loader appears and is not awaited.
            globalLoaderView
                .ShowWithDelay(delayTime: 0.1f)
                .Then(() => { sceneLoader.LoadSceneAsync("RestorePassword"); });
        }
    }
}
