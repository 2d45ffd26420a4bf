/*
 * Runs the in-game HUD. On Start it hides the settings modal, connects pointer-click streams from
 * the injected HUDView and SettingsModal to handlers, sets up the programme-switch button and
 * decides whether the homework button shows. Most handlers play a click sound and show the global
 * fade loader. They then call the user, progress and remote-content services and either load a
 * scene through the Zenject scene loader or hide the loader again. The diploma and next-grade
 * buttons are recomputed when a CelebrationClosedEvent arrives; that listener is added in Start
 * and removed in OnDestroy. The switch-programme button's GameObject name is shared state:
 * InitProgrammeButton writes the target programme id into it and SwitchProgramme reads it back.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BetterUnityDropdown;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Syvovo.Events;
using TMPro;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.Audio;
using MelvoRio.CantWaitToLearn.Authentication;
using MelvoRio.CantWaitToLearn.ChooseContext.Controller;
using MelvoRio.CantWaitToLearn.Exercise;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.HUD.Modals;
using MelvoRio.CantWaitToLearn.Programme.Controller;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.User.Models;
using MelvoRio.CantWaitToLearn.User.Services;
using MelvoRio.CantWaitToLearn.DownloadableContent;
using MelvoRio.CantWaitToLearn.Exercise.Model;
using MelvoRio.CantWaitToLearn.Onboarding;
using MelvoRio.CantWaitToLearn.PlaySession.Events;
using MelvoRio.CantWaitToLearn.RemoteContent;
using Zenject;
using UnityEngine.SceneManagement;
using Syvovo.ScreenTransition;
using MelvoRio.CantWaitToLearn.App;
using MelvoRio.CantWaitToLearn.User.Providers;
using System.Linq;
using MelvoRio.CantWaitToLearn.Celebration;
using MelvoRio.CantWaitToLearn.TeachersTool;
using MelvoRio.CantWaitToLearn.Gameworld;

namespace MelvoRio.CantWaitToLearn.HUD
{
    public class HUDController : MonoBehaviour
    {
        [Inject] private HUDView HUDview;
        [Inject] SettingsModal settingsModal;
        [Inject] private NotificationDialog notificationModal;
        [Inject] private CaregiverLockView caregiverlockView;
        [Inject] private CaregiverLockController caregiverlockController;

        [Inject] private ZenjectSceneLoader sceneLoader;
        [Inject] private IEventDispatcher eventDispatcher;
        [Inject] private IUserService userService;
        [Inject] private AudioController audioController;
        /// <summary>
        /// Bound under the LoaderInstances.GlobalLoader id; every show and hide of the fade overlay
        /// in this class goes through this one instance.
        /// </summary>
        [Inject(Id = LoaderInstances.GlobalLoader)] protected FadeLoaderView globalLoaderView;

        [Inject] private readonly IRemoteContentService remoteContentService;
        [Inject] private ProgrammeLibrary programmeLibrary;
        [Inject] private ProgressProvider progressProvider;

        [Inject] private readonly RequestProgrammeChangeCommand.Factory requestProgrammeChangeCommandFactory;
        [Inject] private readonly ExerciseLaunchCommand.Factory exerciseLaunchCommandFactory;
        [Inject] private readonly ChangeProgrammeCommand.Factory changeProgrammeCommandFactory;

        [Inject] private LaunchDownloadableContentCommand.Factory launchDownloadContentFactory;
        [Inject] private GameContextController gameContextController;
        [Inject] private GoogleDataService googleDataService;
        [Inject] private readonly EndOfYearCelebrationCommand.Factory endOfYearCelebrationCommandFactory;
        [Inject] private IGradeDataProvider gradeDataProvider;
        [Inject] private readonly ITeacherToolStudentDataRepository teacherToolStudent;
        [Inject] private GameworldData gameworldData;
        [Inject] private readonly HomeworkService homeworkService;

        /// <summary>
        /// Invoked by the map button once the loader has appeared; if it is null the click only
        /// shows and hides the loader.
        /// </summary>
        public Action OnBackButton { get; set; }
        /// <summary>
        /// Start expects userService.Profile and programmeLibrary.CurrentProgramme to be set
        /// already, because InitProgrammeButton and ShowTaskButton both read them directly.
        /// </summary>
        private void Start()
        {
            settingsModal.Hide();
            Subscribe();
            InitProgrammeButton();

            ShowTaskButton();

            eventDispatcher.AddEventListener<CelebrationClosedEvent>(HandleCelebrationClosedEvent);
        }

        /// <summary>
        /// Shows the homework button only when the teacher-tool repository returns homework for
        /// this user and the current programme, and the homework service says not all of its
        /// exercises are finished; a null result hides it.
        /// </summary>
        private void ShowTaskButton()
        {
            string userId = userService.Profile.PlayerGuid.Value.ToString();
            string programmeId = programmeLibrary.CurrentProgramme.Id;
            var activeHomework = teacherToolStudent.GetAvailableHomework(userId, programmeId);


            HUDview.HomeworkButton.gameObject.SetActive(activeHomework != null && !homeworkService.IsAllHomeworkExercisesFinished(activeHomework, gradeDataProvider, userService));
        }

        private void OnDestroy()
        {
            eventDispatcher.RemoveEventListener<CelebrationClosedEvent>(HandleCelebrationClosedEvent);
        }


        /// <summary>
        /// Hides the diploma button first and then asks the view to show it, so the view's show
        /// logic always starts from a hidden button.
        /// </summary>
        public void AwardDiploma()
        {
            HUDview.DiplomaButton.gameObject.SetActive(false);
            HUDview.ShowDiplomaButton();
        }

        /// <summary>
        /// Hides the diploma button and waits half a second. It then reads the current user's
        /// progress and brings the button back only if the grade in CurrentGradeConfig is marked
        /// completed.
        /// </summary>
        public async UniTask ShowDiplomaButtonAfterCelebration()
        {
            HUDview.DiplomaButton.gameObject.SetActive(false);
            await Task.Delay(TimeSpan.FromSeconds(0.5f));

            // Check if the current grade is completed to show the diploma
            UserProgressData progress = await (await progressProvider.GetProgressForCurrentProgramme()).GetProgressForUser(userService.Profile.PlayerGuid.Value);
            string playerGrade = userService.CurrentGradeConfig.GradeId;
            bool dataCompletedGrade = progress.CompletedGrade(playerGrade);

            if (dataCompletedGrade)
            {
                HUDview.ReturnDiplomaButton();
            }
        }

        /// <summary>
        /// Hidden first; it reappears only when the current grade is completed and a next grade
        /// exists.
        /// </summary>
        public async UniTask InitNextGradeButton()
        {
            HUDview.NextGradeButton.gameObject.SetActive(false);

            UserProgressData progress = await (await progressProvider.GetProgressForCurrentProgramme()).GetProgressForUser(userService.Profile.PlayerGuid.Value);

            string playerGrade = userService.CurrentGradeConfig.GradeId;
            // The enum grade is cast to int and incremented. For example, grade 3 gives 4, which
            // passes the check below; grade 4 gives 5 and keeps the button hidden.
            int nextGradeNumber = (int)progress.PlayerGrade.Value + 1;
            bool dataCompletedGrade = progress.CompletedGrade(playerGrade);
            // 4 is the highest grade number this class accepts; GotoNextGrade applies the same
            // bound.
            bool isGradeAvailable = nextGradeNumber <= 4;

            if (dataCompletedGrade && isGradeAvailable)
            {
                // nextGradeNumber - 1 is the current grade number, so the view receives 2 when the
                // player is moving from grade 2 to grade 3.
                HUDview.ShowNextGradeButton(programmeLibrary.CurrentProgramme.Id, nextGradeNumber - 1);
            }
        }

        /// <summary>
        /// Sets the name and avatar. For the two programme ids checked here, it renames the switch
        /// button to the other id and hides the child icon named "math" or "reading" respectively.
        /// Any other programme id leaves the button's name as it was.
        /// </summary>
        private void InitProgrammeButton()
        {
            HUDview.SetUsernameText(userService.Profile.PlayerName.Value);
            HUDview.SetProfileAvatar(userService.Profile.PlayerAvatarId.Value);
            if (programmeLibrary.CurrentProgramme.Id == "ua-uk-math")
            {
                // SwitchProgramme passes this name to ProgrammeLibrary.GetProgrammeById, so it
                // must be a programme id.
                HUDview.SwitchProgrammeButton.gameObject.name = "ua-uk-reading";
                foreach (Transform child in HUDview.SwitchProgrammeButton.gameObject.transform)
                {
                    if (child.name == "math")
                    {
                        // deactivate the math profile icon
                        child.gameObject.SetActive(false);
                        // Only the first child with that name is hidden.
                        break;
                    }
                }
            }
            if (programmeLibrary.CurrentProgramme.Id == "ua-uk-reading")
            {
                HUDview.SwitchProgrammeButton.gameObject.name = "ua-uk-math";
                foreach (Transform child in HUDview.SwitchProgrammeButton.gameObject.transform)
                {
                    if (child.name == "reading")
                    {
                        // deactivate the reading profile icon
                        child.gameObject.SetActive(false);
                        // Returning here ends the method, with the same effect as break, since
                        // this is the last block.
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Declared async void so it fits the listener delegate. The dispatcher does not wait for
        /// it, so everything after the first await runs after dispatch has returned.
        /// </summary>
        private async void HandleCelebrationClosedEvent(CelebrationClosedEvent evt)
        {
            // Hidden before the first await so it stays off during the diploma check and the
            // pause. InitNextGradeButton decides afterwards whether it comes back.
            HUDview.NextGradeButton.gameObject.SetActive(false);
            await ShowDiplomaButtonAfterCelebration();

            await Task.Delay(TimeSpan.FromSeconds(0.5f));

            await InitNextGradeButton();

            UserProfileData userProfile = userService.Profile;
            IProgrammeProgressProvider programmeProgress = await progressProvider.GetProgressForCurrentProgramme();
            UserProgressData progress = await programmeProgress.GetProgressForUser(userProfile.PlayerGuid.Value);
            // Persists the current programme's progress after the buttons have been updated.
            await programmeProgress.Save();
        }

        private void Subscribe()
        {
            // Keeps the avatar in step with the profile; OnUserSelected only refreshes the name.
            userService.Profile.PlayerAvatarId.Subscribe(id =>
            {
                HUDview.SetProfileAvatar(id);
            }).AddTo(this);

            // The async lambda is not awaited by UniRx; the click only starts
            // SwitchUserButtonClicked.
            HUDview.SwitchAccountButton.OnPointerClickAsObservable().Subscribe(async _ => { await SwitchUserButtonClicked(); }).AddTo(this);


            HUDview.SwitchProgrammeButton.OnPointerClickAsObservable().Subscribe(_ => { SwitchProgramme().Forget(); }).AddTo(this);

            HUDview.DiplomaButton.OnPointerClickAsObservable().Subscribe(_ =>
            {
                // The interaction blocker is turned off before the end-of-year celebration opens
                // for the current programme.
                HUDview.SetInteractionBlockerEnabled(false);

                audioController.PlayOneShot(AudioIds.Click, 1f);
                endOfYearCelebrationCommandFactory.Create().OpenForCurrent().Forget();

            }).AddTo(this);

            //start new grade
            HUDview.NextGradeButton.OnPointerClickAsObservable().Subscribe(_ =>
            {
                audioController.PlayOneShot(AudioIds.Click);
                GotoNextGrade().Forget();
            }).AddTo(this);

            //go back to gameworld button
            HUDview.CaregiverLockBackButton.OnPointerClickAsObservable().Subscribe(async _ =>
            {
                // Restores the normal gameworld HUD behind the loader. The settings button is
                // shown and the caregiver lock view hidden. The profile image replaces the home
                // image, and the settings panel closes instantly, with a 0-second duration.
                audioController.PlayOneShot(AudioIds.Click);
                await globalLoaderView.ShowWithDelayAsync(0.1f);

                Guid playerGuid = userService.Profile.PlayerGuid.Value;
                string programmeId = programmeLibrary.CurrentProgramme.Id;

                HUDview.SettingsButton.gameObject.SetActive(true);
                caregiverlockView.gameObject.SetActive(false);
                HUDview.ChangeGradeProfileImage.gameObject.SetActive(true);
                HUDview.ChangeGradeHomeImage.gameObject.SetActive(false);
                HUDview.ShowGameworldSettings(false, 0f);

                await globalLoaderView.HideAsync();
            }).AddTo(this);

            //hide settings button
            HUDview.CloseSettingsButton.OnPointerClickAsObservable().Subscribe(_ =>

            {
                audioController.PlayOneShot(AudioIds.Click);
                HUDview.ShowGameworldSettings(false, 0.4f);
            }).AddTo(this);

            HUDview.MapButton.OnPointerClickAsObservable().Subscribe(_ =>
            {
                audioController.PlayOneShot(AudioIds.Click);
                // Promise-style loader: OnBackButton runs only after the loader has appeared, and
                // the loader hides as soon as OnBackButton returns, without waiting for any async
                // work it starts.
                globalLoaderView.ShowWithDelay(0.1f).Then(() =>
                {
                    OnBackButton?.Invoke();
                    globalLoaderView.Hide();
                });
            }).AddTo(this);

            HUDview.UserDashboardBackButton.OnPointerClickAsObservable().Subscribe(_ =>
            {
                audioController.PlayOneShot(AudioIds.Click);
                LeaveSettings().Forget();
            }).AddTo(this);

            HUDview.SettingsButton.OnPointerClickAsObservable().Subscribe(_ =>
            {
                audioController.PlayOneShot(AudioIds.Click);
                HUDview.ToggleGameworldSettings();

            }).AddTo(this);

            HUDview.HomeworkButton.OnPointerClickAsObservable().Subscribe(_ =>
            {
                // Unlike the other buttons here, this click plays no sound.
                LoadActiveHomeworkAsync().Forget();
            }).AddTo(this);

            HUDview.CaregiverButton.OnPointerClickAsObservable().Subscribe(_ =>
            {
                CaregiverButtonClicked().Forget();

            }).AddTo(this);

            // Reacts only to true values from the caregiver lock's feedback stream, by showing the
            // global loader after a 0.1-second delay.
            caregiverlockController.OnCorrectAnswerAfterFeedback.Subscribe(x =>
            {
                if (x == true)
                {
                    globalLoaderView.ShowWithDelay(0.1f).Then(() =>
                    {
                    });
                }
            }).AddTo(this);

            SubscribeSettingsButtons();
        }


        /// <summary>
        /// Queries the homework again at click time instead of reusing the result from Start; if
        /// the query returns null, nothing happens.
        /// </summary>
        private async UniTask LoadActiveHomeworkAsync()
        {
            string userId = userService.Profile.PlayerGuid.Value.ToString();
            string programmeId = programmeLibrary.CurrentProgramme.Id;
            var activeHomework = teacherToolStudent.GetAvailableHomework(userId, programmeId);

            if (activeHomework != null)
            {
                // InitializeHomework reports whether the homework holds only homework activities.
                // If so, the "GamesPerBuilding" scene loads; otherwise the programme's own
                // gameworld scene loads.
                bool activeHomeworkContainsOnlyHomeworkActivites = await homeworkService.InitializeHomework(activeHomework, gradeDataProvider, userService, gameworldData);
                string sceneName = activeHomeworkContainsOnlyHomeworkActivites ? "GamesPerBuilding" : programmeLibrary.CurrentProgramme.Gameworld;
                await sceneLoader.LoadSceneAsync(sceneName);
            }
        }

        private async UniTask GotoNextGrade()
        {
            Guid userGuid = userService.Profile.PlayerGuid.Value;
            IProgrammeProgressProvider programmeProgress = await progressProvider.GetProgressForCurrentProgramme();
            UserProgressData progress = await programmeProgress.GetProgressForUser(userGuid);

            int nextGradeNumber = (int)progress.PlayerGrade.Value + 1;
            // The id is derived before the range check but is only used after the check passes.
            string nextGradeId = Grade.IdFromNumber(nextGradeNumber);
            if (nextGradeNumber > 4)
            {
                Debug.LogError($"[{GetType().Name}] GotoNextGrade - Cannot go to grade {nextGradeNumber} as there is no such grade.");
                return;
            }

            Programme.Model.Programme programme = programmeProgress.Programme;
            // True means the next grade's content still has to be fetched, so a download
            // confirmation runs before the grade changes.
            bool isCurrentGradeDownloaded = remoteContentService.GradeNeedsDownload(programme, nextGradeId);

            if (isCurrentGradeDownloaded)
            {
                // Maps this programme to a one-element list holding the next grade id, the shape
                // ExecuteDownloadConfirmationForGrades expects.
                Dictionary<Programme.Model.Programme, List<string>> nextGradeList = new Dictionary<Programme.Model.Programme, List<string>> { [programme] = new List<string> { nextGradeId } };
                DownloadContentResult result = await launchDownloadContentFactory.Create().ExecuteDownloadConfirmationForGrades(true, nextGradeList);

                // Any state other than DownloadFinished leaves the player's grade unchanged, hides
                // the loader and stops.
                if (result.State != DownloadContentResult.ResultState.DownloadFinished)
                {
                    await globalLoaderView.HideAsync();
                    return;
                }

                // In this branch the grade is advanced only after the download has finished.
                await userService.SetPlayerGrade(userGuid, nextGradeNumber);
            }
            else
            {

                await userService.SetPlayerGrade(userGuid, nextGradeNumber);
            }

            // LoadScene is not awaited; the loader is hidden as soon as the load has been started.
            sceneLoader.LoadScene(userService.GameworldScene);
            await globalLoaderView.HideAsync();
        }

        private async UniTask SwitchUserButtonClicked()
        {
            await SwitchUser();
        }

        /// <summary>
        /// Waits for the loader to appear, ends the play session while the user is still logged in,
        /// then logs out, resets the Google data and loads Accounts.
        /// </summary>
        private async UniTask SwitchUser()
        {
            audioController.PlayOneShot(AudioIds.Click, 1f);
            await globalLoaderView.ShowWithDelayAsync(0.1f);

            eventDispatcher.DispatchEvent(new EndPlaySessionEvent { At = DateTime.Now });
            await userService.LogOut();
            //clearing the Google data from the googleDataService
            googleDataService.Reset();
            sceneLoader.LoadScene("Accounts");
        }


        /// <summary>
        /// Teachers go to TeacherTool and everyone else to UserProfile. The play session ends
        /// before the scene changes, and the loader hides only after the new scene has finished
        /// loading.
        /// </summary>
        public async UniTask ShowProfileOrTeacherToolAsync()
        {
            await globalLoaderView.ShowWithDelayAsync(0.1f);

            string sceneName = "UserProfile";

            if (userService.Profile.IsTeacher)
            {
                sceneName = "TeacherTool";
            }

            eventDispatcher.DispatchEvent(new EndPlaySessionEvent { At = DateTime.Now });
            await sceneLoader.LoadSceneAsync(sceneName);

            await globalLoaderView.HideAsync();
        }

        /// <summary>
        /// Returns the task instead of awaiting it, so the click handler can Forget it.
        /// </summary>
        private UniTask CaregiverButtonClicked()
        {
            audioController.PlayOneShot(AudioIds.Click);

            return ShowProfileOrTeacherToolAsync();
        }

        /// <summary>
        /// Shows the loader at once, with no delay, and makes sure the user's current grade is
        /// downloaded. It then swaps the dashboard back button for the map button, which reverses
        /// OnEditAccount and OnNewAccount.
        /// </summary>
        private async UniTask LeaveSettings()
        {
            await globalLoaderView.ShowAsync(false, 0f);

            Programme.Model.Programme programme = programmeLibrary.CurrentProgramme;
            Guid userGuid = userService.Profile.PlayerGuid.Value;
            IProgrammeProgressProvider gradesProgress = await progressProvider.GetProgressForCurrentProgramme();
            string currentGradeId = await gradesProgress.GetCurrentUserGradeId(userGuid);
            // Same download check as GotoNextGrade, but for the grade the user is already in. If
            // the download does not finish, the method returns early and the dashboard back button
            // stays visible.
            bool isCurrentGradeDownloaded = remoteContentService.GradeNeedsDownload(programme, currentGradeId);

            if (isCurrentGradeDownloaded)
            {
                Dictionary<Programme.Model.Programme, List<string>> currentGradesCollection = new Dictionary<Programme.Model.Programme, List<string>> { [programme] = new List<string> { currentGradeId } };
                DownloadContentResult result = await launchDownloadContentFactory.Create().ExecuteDownloadConfirmationForGrades(true, currentGradesCollection);

                if (result.State != DownloadContentResult.ResultState.DownloadFinished)
                {
                    await globalLoaderView.HideAsync();
                    return;
                }
            }

            HUDview.UserDashboardBackButton.gameObject.SetActive(false);
            HUDview.MapButton.gameObject.SetActive(true);
            await globalLoaderView.HideAsync();
        }

        /// <summary>
        /// Returns UniTaskVoid and is started with Forget from the click stream, so no caller
        /// observes when it completes.
        /// </summary>
        private async UniTaskVoid SwitchProgramme()
        {
            await globalLoaderView.ShowAsync(true, 0f);
            audioController.PlayOneShot(AudioIds.Click);

            HUDview.SettingsButton.gameObject.SetActive(false);
            HUDview.HomeworkButton.gameObject.SetActive(false);
            HUDview.ShowGameworldSettings(false, 0.4f);

            //Disable the button so player can not click again before changing the programme
            HUDview.SwitchProgrammeButton.gameObject.SetActive(false);

            // Reads the target id written by InitProgrammeButton.
            string programmeId = HUDview.SwitchProgrammeButton.gameObject.name;
            Programme.Model.Programme newProgramme = programmeLibrary.GetProgrammeById(programmeId);

            // Start loading the remote content of the new programme
            remoteContentService.LoadProgrammeContent(newProgramme);
            // The play session for the old programme ends before ChangeProgrammeCommand runs.
            eventDispatcher.DispatchEvent(new EndPlaySessionEvent { At = DateTime.Now });
            // Need to load the programme in the command. 
            await changeProgrammeCommandFactory.Create(newProgramme.Id).Execute();

            // Progress, current grade and download state are all read for newProgramme, not
            // through GetProgressForCurrentProgramme.
            IProgrammeProgressProvider programmeProgress = await progressProvider.GetProgressForProgramme(newProgramme);
            UserProgressData progress = await programmeProgress.GetProgressForUser(userService.Profile.PlayerGuid.Value);
            string currentGradeId = await programmeProgress.GetCurrentUserGradeId(userService.Profile.PlayerGuid.Value);
            bool isCurrentGradeDownloaded = remoteContentService.GradeNeedsDownload(newProgramme, currentGradeId);
            Grade demoGrade = gradeDataProvider.DemoGrade;
            bool demoGradeCompleted = progress.CompletedGrade(demoGrade.GradeId);

            // The demo exercise runs only when all three hold: the app is not in classroom mode,
            // the new programme's current grade still needs downloading, and the demo grade is not
            // completed.
            if (!gameContextController.IsInClassroomMode & isCurrentGradeDownloaded & !demoGradeCompleted)
            {
                ButtonConfig demo = gradeDataProvider.DemoExercise;
                // Launches the demo exercise from DemoExercise with its lesson looked up by
                // exercise id, and waits for the result in ExerciseMode.Demo.
                ExerciseResult result = await exerciseLaunchCommandFactory.Create(demo.ExerciseId, null, null, gradeDataProvider.LessonByExerciseId(demo.ExerciseId)).ExecuteAndWait(ExerciseMode.Demo);
                // An incomplete demo logs the user out and loads Accounts, so the
                // RequestProgrammeChangeCommand below never runs on that path.
                if (result.CompletionStatus == ExerciseResult.CompletionState.Incomplete)
                {
                    await userService.LogOut();
                    await sceneLoader.LoadSceneAsync("Accounts");
                    return;
                }
            }

            // Request remote content if demo lesson is completed
            await requestProgrammeChangeCommandFactory.Create(newProgramme).Execute(true);
            sceneLoader.LoadScene(userService.GameworldScene);
        }

        //handling the changing of user
        private void OnEditAccount(Guid obj)
        {
            // Both account handlers put the HUD into dashboard mode, with the back button on and
            // the map button off; LeaveSettings switches it back.
            HUDview.UserDashboardBackButton.gameObject.SetActive(true);
            HUDview.MapButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// The bool argument is not read.
        /// </summary>
        private void OnNewAccount(bool useless)
        {
            HUDview.UserDashboardBackButton.gameObject.SetActive(true);
            HUDview.MapButton.gameObject.SetActive(false);
        }

        private void OnUserSelected()
        {
            HUDview.SetUsernameText(userService.Profile.PlayerName.Value);
        }

        //handling Settings button menu
        private void SubscribeSettingsButtons()
        {
            // The close button listens to raw pointer clicks, while the other buttons here use
            // Button.onClick.
            settingsModal.CloseButton.OnPointerClickAsObservable().Subscribe(x => {
                AnimateButtonAndPlaySound(settingsModal.CloseButton.transform);
                settingsModal.Hide();
            }).AddTo(this);

            settingsModal.SfxButton.OnClickAsObservable().Subscribe(x => {
                AnimateButtonAndPlaySound(settingsModal.SfxButton.transform);
                // Flips the mute flag on the reactive property; whatever observes IsMuted applies
                // the change.
                audioController.SfxVolume.IsMuted.Value = !audioController.SfxVolume.IsMuted.Value;
            }).AddTo(this);

            settingsModal.MusicButton.OnClickAsObservable().Subscribe(x => {
                AnimateButtonAndPlaySound(settingsModal.MusicButton.transform);
                audioController.BackgroundMusicVolume.IsMuted.Value = !audioController.BackgroundMusicVolume.IsMuted.Value;
            }).AddTo(this);

            // The register and change-registration buttons only animate, play the sound and close
            // the modal here.
            settingsModal.RegisterButton.OnClickAsObservable().Subscribe(x => {
                AnimateButtonAndPlaySound(settingsModal.RegisterButton.transform);
                settingsModal.Hide();
            }).AddTo(this);

            settingsModal.ChangeRegistrationButton.OnClickAsObservable().Subscribe(x => {
                AnimateButtonAndPlaySound(settingsModal.ChangeRegistrationButton.transform);
                settingsModal.Hide();
            }).AddTo(this);
        }

        /// <summary>
        /// DOKill stops any scale tween still running on this transform, so rapid clicks restart at
        /// 1.2 instead of stacking. The button then eases back to scale 1 over 0.3 seconds with an
        /// OutBack overshoot.
        /// </summary>
        private void AnimateButtonAndPlaySound(Transform buttonTransform)
        {
            audioController.PlayOneShot(AudioIds.Click, 1f);
            buttonTransform.DOKill();
            buttonTransform.DOScale(1f, 0.3f).From(1.2f).SetEase(Ease.OutBack);
        }

        /// <summary>
        /// Forwards to the notification dialog with the last argument fixed to true; callers can
        /// set every other option.
        /// </summary>
        public void ShowNotification(
            string titleKey,
            string messageKey,
            bool allowClose = true,
            bool allowContinue = true,
            Action onClosed = null)
        {
            notificationModal.Show(titleKey, messageKey, allowClose, allowContinue, onClosed, true);
        }

    }
}
