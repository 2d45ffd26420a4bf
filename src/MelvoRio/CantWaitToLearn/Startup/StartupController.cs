using System;
using System.Collections.Generic;
using System.Linq;
using Zenject;
using Cysharp.Threading.Tasks;
using Syvovo.Events;
using Syvovo.ScreenTransition;
using Syvovo.Version;
using MelvoRio.CantWaitToLearn.Analytics;
using MelvoRio.CantWaitToLearn.App;
using MelvoRio.CantWaitToLearn.AppSupport;
using MelvoRio.CantWaitToLearn.BuildPipeline;
using MelvoRio.CantWaitToLearn.ChooseContext.Controller;
using MelvoRio.CantWaitToLearn.Classroom;
using MelvoRio.CantWaitToLearn.ExperienceApi.Controller;
using MelvoRio.CantWaitToLearn.Localization;
using MelvoRio.CantWaitToLearn.LocalDebugContent;
using MelvoRio.CantWaitToLearn.Network;
using MelvoRio.CantWaitToLearn.Network.Events;
using MelvoRio.CantWaitToLearn.Onboarding;
using MelvoRio.CantWaitToLearn.PlaySession.Controller;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.Programme.Util;
using MelvoRio.CantWaitToLearn.RemoteContent;
using MelvoRio.CantWaitToLearn.RemoteConfiguration;
using MelvoRio.CantWaitToLearn.User.Migration;
using MelvoRio.CantWaitToLearn.User.Providers;
using MelvoRio.CantWaitToLearn.User.Services;
using MelvoRio.CantWaitToLearn.DownloadableContent;
using MelvoRio.CantWaitToLearn.Storage;
using UnityEngine;
using Newtonsoft.Json;
using MelvoRio.CantWaitToLearn.User.Controllers;
using MelvoRio.CantWaitToLearn.User.Models;
using MelvoRio.CantWaitToLearn.DownloadMode;
using MelvoRio.CantWaitToLearn.RemoveContent;
using MelvoRio.CantWaitToLearn.Utils;
using QuikGraph;
using SemanticVersioning;
using UnityEngine.SceneManagement;
using UniRx;
using Version = SemanticVersioning.Version;

namespace MelvoRio.CantWaitToLearn.Startup
{
    /*
     * StartupController is used to handle the init and starting of the game
     */
    public class StartupController : MonoBehaviour
    {
        [Inject] protected StartupView startupView;

        [Inject] protected IRemoteConfigurationController remoteConfigurationController;
        [Inject] protected RemoteConfigurationProvider remoteConfigurationProvider;
        
        [Inject]  private readonly IRemoteContentService remoteContentService;
        [Inject] protected FetchRemoteContentCommand.Factory fetchRemoteContentFactory;
        
        [Inject] protected LocalizationProvider localizationProvider;
        [Inject] protected FetchAppLocalizationCommand.Factory fetchLocalizationFactory;
        [Inject] protected FetchLocalDebugContentComand.Factory fetchLocalDebugContentFactory;

        [Inject] protected ZenjectSceneLoader sceneLoader;
        
        [Inject] protected IUserService userService;
        [Inject] protected IUserAuthService userAuthService;
        [Inject] protected TrackingService trackingService;

        [Inject] protected IExperienceApiService experienceApiService;
        [Inject] protected PlaySessionController playSessionController;

        [Inject] protected IEventDispatcher eventDispatcher;
        [Inject(Id = LoaderInstances.GlobalLoader)] protected FadeLoaderView globalLoaderView;

        [Inject] private readonly ProgrammeLibrary programmeLibrary;
        [Inject] private readonly UserDataMigrator userDataMigrator;
        [Inject] private readonly IContentCacheMigrator contentCacheMigrator;

        [Inject] private readonly LocalDebugContentConfig localDebugContentConfig;

        [Inject] private AppVersion appVersion; 
        [Inject] private IUserDataProvider userDataProvider;

        [Inject] private CaregiverLockView caregiverlockView;
        [Inject] private CaregiverLockController caregiverlockController;
        [Inject] private LaunchDownloadableContentCommand.Factory launchDownloadContentFactory;
        [Inject] private LaunchDownloadModeCommand.Factory launchDownloadModeCommandFactory;
        [Inject] private LaunchRemoveContentFlowCommand.Factory launchRemoveContentFlowCommandFactory;
        [Inject] private FeatureFlags featureFlags; 
        
        [Inject] protected GameContextController gameContextController;
        [Inject] protected ClassDataProvider classDataProvider;    
        [Inject] protected AzureContainerStorageService azureContainerStorageService;
        [Inject] private readonly ProgressProvider progressProvider;

        /// <summary>
        /// Called instead of 'Start' so that we can use async/await
        /// </summary>
        protected async UniTaskVoid Start()
        {
            RuntimeConsole.Console.Initialize();
            
            startupView.ShowLoadingBar(false);
            eventDispatcher.DispatchEvent(new TrackScreenEvent("Startup"));
            
            try
            {
                await StartupGame();
            }
            catch (RequiredConnectionNotAvailableException)
            {
                // A missing required connection is reported through its own event and not
                // rethrown, so it ends startup quietly.
                eventDispatcher.DispatchEvent(new RequiredConnectionNotAvailableEvent());
            }
            catch (Exception)
            {
                // Any other failure shows a blocking generic error and is then rethrown, so it
                // still reaches Unity's error handling.
                eventDispatcher.DispatchEvent(new BlockingErrorEvent("generic-error-title", "generic-error-message", false));
                throw;
            }
        }

        protected async UniTask StartupGame()
        {
            await globalLoaderView.HideAsync(true);

            // Multi-touch stays disabled from here on, for all scenes loaded later.
            Input.multiTouchEnabled = false;

            // load any already downloaded app localization
            localizationProvider.LoadPersistedAppLocalization();

            // Check if content needs migrations
            await contentCacheMigrator.ExecuteMigrations();
            
            
            // The app has to work fully offline until the selection flow. Local content will play an equal role to remote content.
            // The app will request data over these steps and use local fallbacks when RC/CDN is unavailable.

            // Fetch Remote Config data (includes Programme & App Version data)
            await LoadRemoteConfig();

            // Returning here skips programme setup, user services and scene loading entirely; the
            // update prompt raised by TriggerUpdateNeeded is the only thing left on screen.
            if (remoteConfigurationController.IsCriticalUpdateNeeded())
            {
                remoteConfigurationController.TriggerUpdateNeeded();
                return;
            }
            
            // The null-conditional operators mean a missing provider or config passes null
            // programmes on, and the Where call in InitializeProgrammesFromRemoteConfig would
            // throw on a null sequence.
            var remoteConfig = remoteConfigurationProvider?.GetRemoteConfig(); 
            
            await InitializeProgrammesFromRemoteConfig(remoteConfig?.Programmes);

            await FetchAppLocalization();

            var programmes = programmeLibrary.Programmes;

            // Migrate to the chunked content manifests.
            await contentCacheMigrator.ExecuteMigrateToChunksManifests(programmes);

            // Refresh the content status now.
            await remoteContentService.RefreshRemoteContentStatus(programmes);

            await DownloadOrUpdateDemoContent(programmes);
            
            // The flag defaults to true, so a fresh install with no stored pref also runs the
            // unused-content cleanup once.
            if (MelvoRio.CantWaitToLearn.Utils.PlayerPrefsUtils.GetBool(PlayerPrefBools.QueueCleanUnusedContentAtStartup, true))
            {
                // We reset the pref state now because we want a clean slate and we don't want to get stuck trying to clean
                // up unused content every time, if something goes wrong
                MelvoRio.CantWaitToLearn.Utils.PlayerPrefsUtils.SetBool(PlayerPrefBools.QueueCleanUnusedContentAtStartup, false);
                // Cleanup failures are logged and swallowed so startup continues; because the flag
                // was already cleared above, a failing cleanup is not retried on the next launch.
                try
                {
                    await launchRemoveContentFlowCommandFactory.Create().RemoveUnusedContent();
                }
                catch (Exception ex)
                {
                    Debug.LogError($"[{this.GetType().Name}] Exception thrown whilst cleaning up unused content: {ex}");
                }
            }
            
            // if there's any pre-existing content with an outdated app then we need to download it
            // since that content's game version update has likely failed
            var programmesUpdatedWithPreviousVersion = programmes.Where(p =>
            {
                var status = remoteContentService.GetProgrammeContentStatus(p);
                // A critical update is queued even when the remote copy is not reported as
                // available, while an ordinary update needs remote availability as well.
                return status.HasCriticalUpdate ||
                       (status.HasUpdate && status.IsRemoteAvailable); // we don't want to download updates if they're not available remotely
            }).ToList();
            
            // Users and tracking are initialised only after this awaited update, so startup cannot
            // proceed until the caregiver confirms it.
            if (programmesUpdatedWithPreviousVersion.Count > 0)
            {
                await LoadContentUpdate(programmesUpdatedWithPreviousVersion);
            }

            await userDataProvider.Initialize();
            await userService.Initialize();
            
            azureContainerStorageService.Initialize();
            // Tracking is initialised after the user services because enrollment and
            // StartTrackingUser below rely on user data already being loaded.
            await InitializeTracking();

            // Ensure all profiles are enrolled.
            var allProfiles = await userDataProvider.GetAllProfiles();
            // Profiles are enrolled one at a time, and each save completes before the next profile
            // is processed.
            foreach (var user in allProfiles)
            {
                await EnsureAllProgrammeEnrollments(user);
            }
            
            // Begin tracking user
            trackingService.StartTrackingUser();

            // Sync runs after every profile has been enrolled, so any newly added enrollments are
            // part of the data being synced.
            await userDataProvider.Sync();
            
            // Start the game!
            await StartGame();
        }

        private async UniTask EnsureAllProgrammeEnrollments(KeyValuePair<Guid, UserProfileData> user)
        {
            var enrollments = user.Value.Enrollments;
            // A null enrollment list is replaced with an empty one so programmes can be added to
            // it below.
            enrollments.Value = enrollments.Value ?? new List<ProgrammeEnrollment>();

            var isUserDirty = false;
            
            foreach (var programme in programmeLibrary.Programmes)
            {
                // get the player's current progress towards this curriculum programme
                var programmeProgress = await progressProvider.GetProgressForProgramme(programme);
                var userProgress = await programmeProgress.GetProgressForUser(user.Key);
                
                // convert their current grade to an enrolling grade, ensuring a minimum of 1 as a grade
                var startingGrade = userProgress.PlayerGrade.Value;
                // A grade of zero or below becomes 1; a stored grade of 3 stays 3.
                startingGrade = Math.Max(1, startingGrade);

                // enroll the player in the programme if they aren't enrolled already
                var programmeEnrollment =
                    enrollments.Value.FirstOrDefault(e => e.ProgrammeId == programme.Id);

                // Check if the programme has not been enrolled, and create a new enrollment with player's grade.
                if (programmeEnrollment == null)
                {
                    // Existing enrollments are never changed, so a player keeps the starting grade
                    // they were first enrolled with even if their progress has moved on.
                    enrollments.Value.Add(new ProgrammeEnrollment()
                    {
                        ProgrammeId = programme.Id,
                        StartingGrade = startingGrade,
                    });
                    isUserDirty = true;
                }
            }          

            // The profile is saved only when at least one enrollment was added, so unchanged
            // profiles cause no writes.
            if (isUserDirty)
            {
                await userDataProvider.SaveUserProfile(user.Key, user.Value);
            }
        }

        /// <summary>
        /// Any programmes that are disabled or unsupported by this version will be discarded; we
        /// want our in-memory data to match exactly what the player will see in the UI.
        /// </summary>
        private async UniTask InitializeProgrammesFromRemoteConfig(
            IEnumerable<ALVERIXRemoteConfig.ProgrammeConfig> programmeConfigs)
        {
            // Order matters: disabled programmes are dropped before the version check, so their
            // version ranges are never parsed. Only programmes that pass both filters reach the
            // library, so later steps see exactly the programmes the UI can show.
            var programmes = programmeConfigs
                .Where(p => p.Enabled)
                .Where(ProgrammeSupportsCurrentAppVersion)
                .Select(ProgrammeMapper.ProgrammeFromConfig)
                .ToArray();
            
            programmeLibrary.AddProgrammes(programmes);

            await UniTask.CompletedTask;
        }

        private bool ProgrammeSupportsCurrentAppVersion(ALVERIXRemoteConfig.ProgrammeConfig programmeConfig)
        {
            // The version string is parsed again for every programme config; a string that is not
            // valid semantic versioning throws here and stops startup through the generic error
            // path.
            var currentVersion = Version.Parse(appVersion.GetVersionString(false));
            // For example, a range of ">=2.1.0 <3.0.0" accepts app version 2.4.0 but rejects 3.0.0
            // and 2.0.9.
            var supportedVersionRange = new SemanticVersioning.Range(programmeConfig.SupportedVersionRange);
            return supportedVersionRange.IsSatisfied(currentVersion);
        }

        private async UniTask InitializeTracking()
        {
            await experienceApiService.Initialize();
            await playSessionController.Initialize();
        }

        protected async UniTask LoadRemoteConfig()
        {
            await remoteConfigurationController.FetchConfig();
        }

        protected async UniTask FetchAppLocalization()
        {
            // With local debug content enabled, remote translations are never fetched and only the
            // persisted localization loaded earlier is used.
            if (localDebugContentConfig.IsEnabled)
            {
                return;
            }
            
            await fetchLocalizationFactory.Create().Execute();
        }

        protected async UniTask StartGame()
        {
            await ChooseGameContext();
        }

        /// <summary>
        /// Launches the game flow for the current Game Context.
        /// Determines which game context is active, and what the setup requirements are.
        /// </summary>
        protected async UniTask ChooseGameContext()
        {
            var allProfiles = await userDataProvider.GetAllProfiles();
            await globalLoaderView.ShowAsync();
            // Zero profiles opens profile creation, exactly one logs that profile in and skips
            // account selection, and two or more open the account list.
            if (allProfiles.Count == 0)
            {
                // Let the user CREATE a new profile, because there are no profiles on the device
                await sceneLoader.LoadSceneAsync("ChooseContext");
            }
            else if (allProfiles.Count == 1)
            {
                var user = allProfiles.First();
                var profile = await userAuthService.Login(user.Key);
                
                // because there is one profile, we can skip the account selection
                await sceneLoader.LoadSceneAsync("AccountEntry");
            }
            else // You have multiple profiles, go to Account Selection.
            {
                await sceneLoader.LoadSceneAsync("Accounts");
            }
        }

        protected async UniTask GotoClassroomLogin()
        {
            gameContextController.SetGameContextMode(GameContextMode.Remote);
            await globalLoaderView.ShowAsync();
            await sceneLoader.LoadSceneAsync("ClassroomLogin");
        }

        public async UniTask GoToLocalModeStart()
        {
            gameContextController.SetGameContextMode(GameContextMode.Local);
            
            var hasCompletedSetup = MelvoRio.CantWaitToLearn.Utils.PlayerPrefsUtils.GetBool(PlayerPrefBools.HasCompletedSetup, false);
            await globalLoaderView.ShowAsync();
            if (hasCompletedSetup)
            {
                await sceneLoader.LoadSceneAsync("Accounts");
            }
            else
            {
                await sceneLoader.LoadSceneAsync("ContextInformation");
            }
        }

        private async UniTask LoadContentUpdate(IEnumerable<Programme.Model.Programme> programmesToUpdate)
        {
            var updateConfirmed = false;
            
            startupView.ShowUpdatePanel(true);
            // The button only opens the caregiver lock; confirmation comes solely from the lock
            // controller's correct-answer stream below.
            startupView.StartUpdateButton.OnClickAsObservable().TakeUntilDestroy(this).Subscribe(_ =>
            {
                caregiverlockView.ChangeBackButtonToTurnOffView();

                // Show the lock screen
                caregiverlockView.gameObject.SetActive(true);
            }).AddTo(this);
            // Take(1) ends the subscription after the first correct answer, so later answers do
            // not change the flag again.
            caregiverlockController.OnCorrectAnswerAfterFeedback.Take(1).Subscribe(_ => updateConfirmed = true).AddTo(this);
            // This waits with no timeout; startup stays here until the caregiver answers correctly
            // or the object is destroyed.
            await UniTask.WaitUntil(() => updateConfirmed);
            
            // The global loader is shown before the lock view is hidden so the screen under it is
            // not exposed during the handover.
            await globalLoaderView.ShowAsync(false);
            caregiverlockView.gameObject.SetActive(false);

            await launchDownloadContentFactory.Create().ExecuteUpdate(false, programmesToUpdate);
        }
        
        private async UniTask DownloadOrUpdateDemoContent(IEnumerable<Programme.Model.Programme> programmesToUpdate)
        {
            foreach (var programme in programmesToUpdate)
            {
                var progStatus = remoteContentService.GetProgrammeContentStatus(programme);
                    
                    // Missing demo packages and outdated ones both trigger the same download call;
                    // programmes whose demo packages are present and current are left untouched.
                    if (!progStatus.DemoPackagesAreLocallyAvailable)
                    {
                        await remoteContentService.DownloadDemoPackagesForProgramme(programme);
                    }
                    else if (progStatus.DemoPackagesHaveUpdates)
                    {
                        await remoteContentService.DownloadDemoPackagesForProgramme(programme);
                    }
            }
        }
    }
}
