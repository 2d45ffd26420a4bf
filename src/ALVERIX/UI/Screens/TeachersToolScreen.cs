/*
 * Runs the teachers' tool screen. Awake covers everything with the global loader and checks that
 * each programme's current grade content is present; if a download is cancelled, it returns to
 * AccountEntry. Otherwise it fetches repository data, wires the sidebar to launch exercises in
 * teacher preview, shows the screen, and plays the tutorial when the saved state is
 * NotCompletedStart. Tutorial state persists through SaveManager under a single key. ShowTutorial
 * turns frame throttling off while the tutorial plays, then resets the sidebar, refetches data and
 * saves Completed or NotCompletedRestart.
 */
using System;
using Cysharp.Threading.Tasks;
// using ALVERIX.DynamicData;
using ALVERIX.Tutorial;
using ALVERIX.Utils;
using Syvovo.ScreenTransition;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.App;
using MelvoRio.CantWaitToLearn.Exercise;
using MelvoRio.CantWaitToLearn.Exercise.Model;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.RemoteContent;
using MelvoRio.CantWaitToLearn.Programme.Controller;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.TeachersTool;
using MelvoRio.CantWaitToLearn.User.Providers;
using MelvoRio.CantWaitToLearn.User.Services;
using Zenject;
using static ALVERIX.Tutorial.TutorialState;
using Debug = UnityEngine.Debug;

namespace ALVERIX.UI.Screens
{
    public class TeachersToolScreen : Screen
    {
        [SerializeField]
        private ALVERIX.UI.Screens.TeachersTool.Sidebar _sidebar;
        
        [SerializeField]
        private ALVERIX.Tutorial.TutorialController _tutorial;

        [SerializeField]
        private Button _tutorialButton;

        private bool _isContentVerified;

        [Inject(Id = LoaderInstances.GlobalLoader)]
        private readonly FadeLoaderView globalLoaderView;

        [Inject]
        private readonly ITeachersToolDataRepository dataRepository;

        [Inject]
        private readonly ExerciseLaunchCommand.Factory exerciseLaunchCommandFactory;

        [Inject]
        private readonly ZenjectSceneLoader sceneLoader;

        [Inject]
        private readonly IUserService userService;

        [Inject]
        private readonly SaveManager saveManager;

        /// <summary>
        /// Each read and write goes straight to the SaveManager store, so the value survives scene
        /// reloads.
        /// </summary>
        private ALVERIX.Tutorial.TutorialState TutorialState {
            get => saveManager.GetEnum<ALVERIX.Tutorial.TutorialState>("TutorialTeacherToolState");
            set => saveManager.SetEnum("TutorialTeacherToolState", value);
        }

        [Inject]
        private readonly ProgrammeLibrary programmeLibrary;
        [Inject]
        private readonly ProgressProvider progressProvider;
        [Inject]
        private readonly IRemoteContentService remoteContentService;

        [Inject]
        private readonly RequestProgrammeChangeCommand.Factory requestProgrammeChangeCommandFactory;

        [Inject]
        private readonly FrameThrottler _frameThrottler;

        /// <summary>
        /// The sidebar appears before the base transition, and the tutorial button is wired only
        /// once that transition completes; Hide unwires it.
        /// </summary>
        public override async UniTask Show()
        {
            _sidebar.Show();
            await base.Show();
            _tutorialButton.onClick.AddListener(OnTutorialButtonClicked);
        }
        
        public override UniTask Hide()
        {
            _tutorialButton.onClick.RemoveListener(OnTutorialButtonClicked);
            _sidebar.Hide();
            return base.Hide();
        }
        
        protected override async void Awake()
        {
            base.Awake();
            await globalLoaderView.ShowAsync(animate: false);

            // The result is stored and tested in one step. On failure, AccountEntry replaces this
            // scene in single mode while the loader is still shown.
            if (!(_isContentVerified = await IsGameContentVerified()))
            {
                await this.sceneLoader.LoadSceneAsync("AccountEntry", LoadSceneMode.Single);
                return;
            }
            await dataRepository.FetchDataAsync();
            _sidebar.Init(HandleLaunchExercise);
            _sidebar.PageManager.Select<ALVERIX.UI.Screens.TeachersTool.Pages.DashboardView>().IsNoGroupsViewBackButtonVisible = true;
            await Show();

            // The tutorial object is activated while the loader still covers the screen.
            if (TutorialState == TutorialState.NotCompletedStart)
                _tutorial.gameObject.SetActive(true);
            
            await globalLoaderView.HideAsync(animate: false);

            // After the loader hides, the state is read again and the tutorial plays through to
            // completion before the class manager fields are set below.
            if (TutorialState == NotCompletedStart) await ShowTutorial();
            _sidebar.PageManager.Select<ALVERIX.UI.Screens.TeachersTool.Pages.ClassManagerView>().IsStudentsFieldVisible = true;
            _sidebar.PageManager.Select<ALVERIX.UI.Screens.TeachersTool.Pages.ClassManagerView>().ResetFields();
        }

        protected override async void OnBackClicked()
        {
            await globalLoaderView.ShowAsync(animate: false);
            await this.sceneLoader.LoadSceneAsync("AccountEntry", LoadSceneMode.Single);
        }

        /// <summary>
        /// Starts the tutorial without waiting for it to finish.
        /// </summary>
        private void OnTutorialButtonClicked()
        {
            ShowTutorial();
        }

        private async UniTask FetchData()
        {
            await globalLoaderView.ShowAsync(animate: false);
            await dataRepository.FetchDataAsync();
            await globalLoaderView.HideAsync(animate: false);
        }

        /// <summary>
        /// Only the exercise id is passed, and the loader stays up until ExecuteAndWait returns.
        /// </summary>
        private async UniTask HandleLaunchExercise(ButtonConfig exercise)
        {
            await globalLoaderView.ShowAsync(animate: false);
            await exerciseLaunchCommandFactory.Create(exercise.ExerciseId, null, null, null)
                                              .ExecuteAndWait(ExerciseMode.TeacherPreview);
            await globalLoaderView.HideAsync(animate: false);
        }

        private async UniTask ShowTutorial()
        {
            _tutorial.Initialize(dataRepository);
            _tutorial.gameObject.SetActive(true);

            // Throttling is off only for the tutorial's playback and is re-enabled as soon as
            // PlayTutorial returns.
            _frameThrottler.Enabled = false;
            var isCompleted = await _tutorial.PlayTutorial();
            _frameThrottler.Enabled = true;

            _tutorial.gameObject.SetActive(false);
            
            // Resets the sidebar: the active page is hidden, and the dashboard's no-groups back
            // button, made visible in Awake, is hidden again.
            _sidebar.PageManager.HideActiveView();
            _sidebar.PageManager.Select<ALVERIX.UI.Screens.TeachersTool.Pages.DashboardView>().IsNoGroupsViewBackButtonVisible = false;
            _sidebar.Show();
            await FetchData();

            // A finished tutorial saves Completed; otherwise NotCompletedRestart is saved. Either
            // way the next Awake no longer matches NotCompletedStart, so the tutorial does not
            // auto-start again, though the button can still open it.
            TutorialState = isCompleted 
                ? ALVERIX.Tutorial.TutorialState.Completed 
                : ALVERIX.Tutorial.TutorialState.NotCompletedRestart;
            
            Debug.Log($"[TT] Tutorial state: {TutorialState}");
        }

        /// <summary>
        /// Programmes are checked one at a time. For each current grade that needs a download, a
        /// programme change is requested and awaited. A Cancelled result returns false at once and
        /// skips the remaining programmes, while any other result continues. An empty library
        /// returns true.
        /// </summary>
        private async UniTask<bool> IsGameContentVerified()
        {
            foreach (var programme in programmeLibrary.Programmes)
            {
                var progress = await progressProvider.GetProgressForProgramme(programme);
                var gradeId = await progress.GetCurrentUserGradeId(userService.Profile.PlayerGuid.Value);
                if (remoteContentService.GradeNeedsDownload(programme, gradeId))
                {
                    var changeCommand = requestProgrammeChangeCommandFactory.Create(programme);
                    var changeResult = await changeCommand.Execute();
                    if (changeResult == RequestProgrammeChangeCommand.ProgrammeChangeResult.Cancelled)
                        return false;
                }
            }
            return true;
        }
    }
}
