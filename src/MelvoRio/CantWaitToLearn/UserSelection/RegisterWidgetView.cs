/*
 * A start-screen widget that sends the user to login, student or teacher registration, or through
 * a Google sign-in flow. Initialize must run first: it creates the content downloader and attaches
 * each button's click handler. Google sign-in first looks for a local profile with the same email.
 * If one is found, it logs that profile in. If not, it tries a remote login by email. When that
 * login succeeds, it builds a local user from the remote data, copies the user's progress and
 * opens AccountEntry; when it fails, it opens StudentRegistration with the Google name and email
 * pre-bound. If content download fails on either path, the user is sent back to the entry scene.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TMPro;
using Cysharp.Threading.Tasks;
using Cdm.Authentication.Clients;
using Cysharp.Threading.Tasks.Triggers;
using Syvovo.ScreenTransition;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.App;
using MelvoRio.CantWaitToLearn.Authentication;
using MelvoRio.CantWaitToLearn.ChooseContext.Controller;
using MelvoRio.CantWaitToLearn.Common;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.User;
using MelvoRio.CantWaitToLearn.User.Exceptions;
using MelvoRio.CantWaitToLearn.User.Models;
using MelvoRio.CantWaitToLearn.User.Providers;
using MelvoRio.CantWaitToLearn.User.Services;
using MelvoRio.CantWaitToLearn.User.Utils;
using MelvoRio.CantWaitToLearn.Utils.GameContent;
using MelvoRio.CantWaitToLearn.WizardController;
using Zenject;
using _UkraineMath.Scripts.Remote.User;

using Debug = UnityEngine.Debug;

namespace MelvoRio.CantWaitToLearn.UserSelection
{
    public class RegisterWidgetView : MonoBehaviour
    {
        public Button RegisterTeacherBtn;
        public Button RegisterStudentBtn;
        public Button LoginBtn;
        public Button SignInWithGoogleButton;
        
        /// <summary>
        /// Passed to the MissingGameContentDownloader in Initialize.
        /// </summary>
        [SerializeField] private NotificationDialog _notification;
        
        [Inject(Id = LoaderInstances.GlobalLoader)]
        protected FadeLoaderView globalLoaderView;
        
        [Inject] protected ZenjectSceneLoader sceneLoader;
        [Inject] private readonly IUserDataProvider userDataProvider;
        [Inject] protected IRemoteRepository _remoteRepository;
        [Inject] private readonly AbstractGoogleAuthenticationController googleAuthenticationController;
        [Inject] private IUserAuthService userAuthService;
        [Inject] protected IUserManagementService _userManagementService;
        [Inject] private ProgrammeLibrary programmeLibrary;
        [Inject] protected GameContextController gameContextController;
        [Inject] private readonly DiContainer diContainer;
        
        /// <summary>
        /// Null until Initialize runs, and IsGameContentReady relies on it.
        /// </summary>
        private MissingGameContentDownloader _missingContentDownloader;

        /// <summary>
        /// Calling this twice would add each listener twice, so one click would run its handler
        /// twice.
        /// </summary>
        public void Initialize()
        {
            _missingContentDownloader = new MissingGameContentDownloader(diContainer, _notification);
            
            RegisterTeacherBtn.onClick.AddListener(OnRegisterTeacherBtnClicked);
            RegisterStudentBtn.onClick.AddListener(OnRegisterStudentBtnClicked);
            LoginBtn.onClick.AddListener(OnLoginBtnClicked);
            SignInWithGoogleButton.onClick.AddListener(OnSignInWithGoogleButtonClicked);
        }

        async void OnSignInWithGoogleButtonClicked()
        {
            // The loader is shown before the external sign-in starts and stays up through the
            // scene loads that follow.
            await globalLoaderView.ShowWithDelayAsync(0.1f);
            
            var googleUserInfo = await googleAuthenticationController.Authenticate();
            // A null result means no Google user was obtained, so the loader is hidden here
            // because no scene change will replace it.
            if (googleUserInfo == null)
            {
                await globalLoaderView.HideAsync();
                return;
            }

            // Searches every local profile by email; if more than one matches, the first one
            // returned wins, and no match gives null.
            var localUserProfile = (await userDataProvider.GetAllProfiles()).Values
                .FirstOrDefault(p => p.PlayerMail.Value == googleUserInfo.email);

            if (localUserProfile != null)
            {
                // local user exist, is game content local available
                var isGameContentReady = await IsGameContentReady(localUserProfile.PlayerGuid.Value);
                // If content can't be downloaded, the entry scene is loaded instead of logging in.
                if (!isGameContentReady)
                {
                    await UserUtils.LoadEntrySceneAsync(userDataProvider, sceneLoader);
                    return;
                }
                
                var userProfile = await userAuthService.Login(localUserProfile.PlayerGuid.Value);
                
                await sceneLoader.LoadSceneAsync("AccountEntry");
            }
            else
            {
                // Only the email is sent; any non-null Error in the response leads to the
                // registration branch below.
                var loginResponse = await _remoteRepository.Login(googleUserInfo.email);
                if (loginResponse.Error == null)
                {
                    var remoteUserUuid = await _remoteRepository.GetUserUuid(loginResponse.Data.token);
                    // Guid.Parse throws if the returned uuid is not valid GUID text.
                    var remoteUserGuid = Guid.Parse(remoteUserUuid.uuid);
                    
                    // Content is checked before a local user is created, so a failed download
                    // leaves no local copy of the remote account.
                    var isGameContentReady = await IsGameContentReady(remoteUserGuid);
                    if (!isGameContentReady)
                    {
                        await UserUtils.LoadEntrySceneAsync(userDataProvider, sceneLoader);
                        return;
                    }
                    
                    var remoteUserData = await _remoteRepository.GetUser(remoteUserGuid);
                    var remoteProfileData = await _remoteRepository.GetUserProfile(remoteUserGuid);

                    // The local user must exist before Login and before progress is stored under
                    // the same GUID.
                    await _userManagementService.CreateLocalUserFromRemoteData(remoteUserData, remoteProfileData);
                    
                    var userProfile = await userAuthService.Login(remoteUserGuid);
                    
                    await SyncUserProgressAsync(remoteUserGuid);
                    // This branch is the only place here that switches the context mode to Remote.
                    gameContextController.SetGameContextMode(GameContextMode.Remote);

                    await globalLoaderView.ShowWithDelayAsync(0.1f);
                    
                    await sceneLoader.LoadSceneAsync("AccountEntry");
                }
                else
                {
                    // The callback binds values into the new scene's container under the ids
                    // "Name" and "Email". Empty values are skipped, and IfNotBound keeps any
                    // binding that already exists.
                    await sceneLoader.LoadSceneAsync("StudentRegistration", LoadSceneMode.Single, 
                        container =>
                        {
                            if (!String.IsNullOrEmpty(googleUserInfo.name))
                            {
                                container.BindInstance<string>(googleUserInfo.name).WithId("Name").IfNotBound();
                            }

                            if (!String.IsNullOrEmpty(googleUserInfo.email))
                            {
                                container.BindInstance<string>(googleUserInfo.email).WithId("Email").IfNotBound();
                            }
                        });
                }
            }
        }

        /// <summary>
        /// Turns the downloader's result into a yes/no answer, and logs a warning when it is false.
        /// </summary>
        private async UniTask<bool> IsGameContentReady(Guid playerGuid)
        {
            if (await _missingContentDownloader.DownloadMissingGrades(playerGuid))
            {
                return true;
            }
            else
            {
                Debug.LogWarning("Content download failed.");
                return false;
            }
        }

        /// <summary>
        /// The scene load starts only after the loader's show promise resolves, and its task is not
        /// awaited.
        /// </summary>
        void OnLoginBtnClicked()
        {
            globalLoaderView.ShowWithDelay(0.1f).Then(() =>
            {
                sceneLoader.LoadSceneAsync("Login");
            });
        }

        private void OnRegisterStudentBtnClicked()
        {
            globalLoaderView.ShowWithDelay(0.1f).Then(() =>
            {
                sceneLoader.LoadSceneAsync("StudentRegistration");
            });
        }

        void OnRegisterTeacherBtnClicked()
        {
            //Register: Teacher Logic
            globalLoaderView.ShowWithDelay(0.1f).Then(() =>
            {
                sceneLoader.LoadSceneAsync("TeacherRegistration");
            });
        }

        /// <summary>
        /// Fetches progress for each programme in turn, one remote call each. A null result skips
        /// the write, so with three programmes and one null, two are stored.
        /// </summary>
        private async Task SyncUserProgressAsync(Guid remoteUserGuid)
        {
            foreach(var programme in programmeLibrary.Programmes)
            {
                var compressedUserProgress = await _remoteRepository.GetUserProgress(remoteUserGuid, programme);
                if (compressedUserProgress != null)
                {
                    await userDataProvider.SetUserProgress(remoteUserGuid, compressedUserProgress, programme);
                }
            }
        }
    }
}
