/*
 * Runs the lesson map for one building. On start it loads the building's configuration and unlocks
 * lessons: every lesson for teachers or when the feature flag is set, otherwise up to the
 * teacher-assigned lesson. It then shows the map, wires the game buttons, scrolls to a lesson and
 * plays the intro. Progress that the score service queued during exercises is replayed here as
 * reward animations, written to the user service, and then checked against upgrade thresholds.
 * Those checks can award a minor or major upgrade and return the player to the gameworld scene.
 * Dispose writes any progress still queued, without animating it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using IEnumerableExtensions;
using Syvovo.Events;
using Syvovo.ScreenTransition;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.App;
using MelvoRio.CantWaitToLearn.Audio;
using MelvoRio.CantWaitToLearn.BuildPipeline;
using MelvoRio.CantWaitToLearn.ExperienceApi.Events;
using MelvoRio.CantWaitToLearn.Exercise;
using MelvoRio.CantWaitToLearn.Exercise.Model;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.Helper;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.Rewards;
using MelvoRio.CantWaitToLearn.Score;
using MelvoRio.CantWaitToLearn.Shared;
using MelvoRio.CantWaitToLearn.TeachersTool;
using MelvoRio.CantWaitToLearn.Upgrades;
using MelvoRio.CantWaitToLearn.User.Models;
using MelvoRio.CantWaitToLearn.User.Providers;
using MelvoRio.CantWaitToLearn.User.Services;
using Zenject;
using Object = UnityEngine.Object;

namespace MelvoRio.CantWaitToLearn.Scenes.GamesPerBuilding
{
    /// <summary>
    /// Zenject calls Initialize after injection and Dispose when the scene context is torn down, so
    /// the queued-progress handling is split between those two entry points.
    /// </summary>
    public class GamesPerBuildingController : IInitializable, IDisposable
    {
        [Inject] private IGamesPerBuildingView view = default;

        [Inject] private IGamesPerBuildingProvider configProvider = default;
        [Inject] private IUserService userService = default;
        [Inject] private IScoreService scoreService = default;
        [Inject] private IRewardsCollectionsSystemView collectionsSystemView = default;
        [Inject] private IPageSwiper swiper = default;
        [Inject] private ZenjectSceneLoader sceneLoader = default;

        [Inject] protected ExerciseLaunchCommand.Factory exerciseLaunchFactory = default;
        [Inject] protected AudioController audioController = default;
        [Inject] private IGradeDataProvider gradeDataProvider;
        [Inject] private RewardShowcaseView rewardShowcaseView = default;
        [Inject] private ExerciseInteractionBlockView interactionBlocker = default;

        [Inject(Id = LoaderInstances.GlobalLoader)] protected FadeLoaderView globalLoaderView = default;

        [Inject] protected GlobalData globalData = default;
        [Inject] private RewardProvider rewardProvider = default;
        [Inject] private UpgradeInfoProvider upgradeInfoProvider = default;

        [Inject] private IUserDataProvider userDataProvider = default;

        [Inject] private FeatureFlags featureFlags = default;

        [Inject] private IEventDispatcher eventDispatcher;
        [Inject] private readonly ProgrammeLibrary programmeLibrary;

        [Inject] private readonly ITeacherToolStudentDataRepository teachersToolDataRepository;

        [Inject] private readonly HomeworkService homeworkService;

        public Action<string> OnStepCompleted;

        /// <summary>
        /// Taken from the player's progress in Initialize and passed unchanged to every exercise
        /// launch.
        /// </summary>
        private string currentBuildingId;
        /// <summary>
        /// Replaced by GetBuildingConfig each time lessons are refreshed, so unlock changes are
        /// made on whatever object the provider returns at that moment.
        /// </summary>
        private Building currentBuilding;
        private string currentGameId;

        /// <summary>
        /// Minor upgrades come from stage point thresholds and Major ones from a just-completed
        /// assessment; the type also picks the delay before the present is shown.
        /// </summary>
        private enum UpgradeType
        {
            Minor,
            Major
        }

        /// <summary>
        /// Divisor for the minor-upgrade threshold: with a stage total of 100 points each further
        /// minor upgrade needs 20 more points. Integer division drops the remainder, so a total of
        /// 23 gives steps of 4.
        /// </summary>
        private int totalUpgradesPerBuildingStage = 5;
        
        /// <summary>
        /// Runs the startup steps in order: the loader covers the map while it is built, and the
        /// buttons and swiper are set up only after StartConfig has awaited ShowMap.
        /// </summary>
        public async void Initialize()
        {
            await globalLoaderView.ShowAsync(true);
            
            currentBuildingId = userService.Progress.PlayerCurrentBuilding.Value;
            
            view.Initialize();
            await StartConfig();
            RegisterEvents();
            swiper.Initialize();

            // Pushes the unlocked state to the view's progress display; StartConfig only showed
            // the map.
            UpdateLessons();

            // Homework mode hides the loader before scrolling and skips both the intro and the
            // reward replay. Queued progress then stays in the list until Dispose writes it.
            if (homeworkService.ActiveHomework != null)
            {
                await globalLoaderView.HideAsync();
                
                await LoadHomework();

                view.SetInteractivity(true);

                return;
            }
            
            // True when the previous scene name does not contain "Gameworld", for example after
            // returning from an exercise. In that case the map shows the score service's current
            // lesson; coming from the gameworld it shows the last playable lesson instead.
            var wasAtExercise = userService.PreviousSceneName.IndexOf("Gameworld") == -1;
            if (wasAtExercise)
            {
                ScrollToCurrentLesson(true);
            }
            else
            {
                ScrollToLatestLesson();
            }

            await globalLoaderView.HideAsync();

            view.SetMultitouch(false);
            // Input stays off through the intro and the reward replay and is turned back on only
            // after both finish.
            view.SetInteractivity(false);

            // Uses the same index chosen for the scroll above, so the intro animates the lesson
            // already on screen.
            await view.AnimateIntro(wasAtExercise ? scoreService.GetCurrentLessonIndex() : GetLastPlayableLessonIndex());
            
            await CheckCurrentRewardsPending();

            view.SetInteractivity(true);
        }

        /// <summary>
        /// Waits half a second before scrolling, and highlights incomplete exercises only after the
        /// scroll completes.
        /// </summary>
        public async UniTask LoadHomework()
        {
            await UniTask.Delay(500);
            await ScrollToLessonById(homeworkService.ActiveHomework.lessonId);
            view.HighlightIncompleteExercises(homeworkService.CompletedExercisesIds);
        }

        /// <summary>
        /// Replays queued exercise results from last to first, so RemoveAt(i) never shifts an entry
        /// that has not been visited yet. Each reward id j of an entry flies to minigame slot j on
        /// the visible page, and that slot's progress is set before the next reward. Only then is
        /// the score written through the user service and the entry dropped.
        /// </summary>
        private async UniTask CheckCurrentRewardsPending()
        {
            if (scoreService.QueuedMinigameProgression.Count == 0)
            {
                return;
            }
            await UniTask.Delay(1000);
            for (var i = scoreService.QueuedMinigameProgression.Count - 1; i >= 0; i--)
            {
                var data = scoreService.QueuedMinigameProgression[i];
                for (int j = 0; j < data.RewardId.Length; j++)
                {
                    // Read again for every reward, so each animation targets whichever page the
                    // swiper shows at that moment.
                    var currentLesson = swiper.CurrentPage;
                    await collectionsSystemView.SentRewardToLessonView(data.RewardId[j], view.GetMinigamePosition(currentLesson, data.ExerciseId, j));
                    await view.SetMinigameProgress(currentLesson, data.ExerciseId, data.Score, j);
                }
                userService.AddExerciseProgress(data.ExerciseId, data.Score, data.Stars);
                scoreService.QueuedMinigameProgression.RemoveAt(i);
            }

            // The settle delay is shorter on an assessment page: 400 ms instead of 1000 ms.
            var isAssessment = currentBuilding.Lessons[swiper.CurrentPage].IsAssessment;
            await UniTask.Delay(isAssessment ? 400 : 1000);

            UpdateLessons();

            // The button unlock animation is skipped on assessment pages and while an upgrade flag
            // from an earlier check is still set. The upgrade check below runs in every case.
            if (!isAssessment && !userService.UpgradeMinorAvailable && !userService.UpgradeMajorAvailable)
            {
                await UnlockButtons();
            }

            await CheckUpgradeReward();
        }

        private void LockLessonAfterAssessment()
        {
            for (var i = currentBuilding.Lessons.Count - 1; i >= 1; i--)
            {
                if (currentBuilding.Lessons[i-1].IsAssessment && !currentBuilding.Lessons[i-1].IsLocked)
                {
                    currentBuilding.Lessons[i].Configuration[0].IsLocked = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Finds the index of the last completed assessment and scans forward from there. It
        /// returns the first assessment flagged as recently added, or else the first incomplete
        /// lesson. With lessons [done, assessment done, done, incomplete], the scan starts at 1 and
        /// returns 3.
        /// </summary>
        private int GetLastPlayableLessonIndex()
        {
            var lessons = currentBuilding.Lessons;
            int indexForLastCompletedAssessment = lessons
                .WithIndex()
                .Where(lessonIndexPair => lessonIndexPair.Item1.IsAssessment)
                .Where(assessmentIndexPair => assessmentIndexPair.Item1.IsCompleted).LastOrDefault().Item2;

            foreach (var (lesson, index) in
                lessons.WithIndex().Skip(indexForLastCompletedAssessment))
            {
                if (lesson.IsAssessment && lesson.RecentlyAdded)
                {
                    return index;
                }
                if (!lesson.IsCompleted)
                {
                    return index;
                }
            }

            // Reached only when every lesson from that point on is completed. With five lessons
            // and the last completed assessment at index 4 this returns 4; if it is at index 2,
            // the method falls through to 0.
            if (indexForLastCompletedAssessment >= lessons.Count - 1)
            {
                return indexForLastCompletedAssessment;
            }

            return 0;
        }

        private void ScrollToCurrentLesson(bool instant = false)
        {
            int currentLessonIndex = scoreService.GetCurrentLessonIndex();
            ScrollToLesson(currentLessonIndex, instant);
        }

        private void ScrollToLatestLesson(bool instant = false)
        {
            int latestLesson = GetLastPlayableLessonIndex();
            ScrollToLesson(latestLesson, instant);
        }

        private void ScrollToLesson(int lessonIndex, bool instant = false)
        {
            // The move is not awaited here, so Initialize goes on while the panel is still moving.
            swiper.MovePanelToIndex(lessonIndex, instant);
        }

        /// <summary>
        /// Locks input for the duration of the scroll. An unknown id gives -1, so no scroll
        /// happens, but input is still restored.
        /// </summary>
        private async UniTask ScrollToLessonById(string lessonId)
        {
            view.SetInteractivity(false);
            int lessonIndex = currentBuilding.Lessons.FindIndex(l => l.LessonId == lessonId);

            if (lessonIndex > -1)
            {
                await swiper.MovePanelToIndex(lessonIndex);
            }
            view.SetInteractivity(true);
        }

        /// <summary>
        /// Clears the active homework so the next visit starts in normal mode. The loader appears
        /// before the gameworld loads, and textures and unused assets are freed only once the load
        /// completes. ReceiveUpgrade also calls this method as its last step.
        /// </summary>
        private void OnBackButtonPressed()
        {
            homeworkService.ActiveHomework = null;
            audioController.PlaySfx(AudioIds.Click);
            globalLoaderView
                .ShowWithDelay(0.1f)
                .Then(() => sceneLoader.LoadSceneAsync(userService.GameworldScene))
                .Then(() =>
                {
                    rewardProvider.ClearUnmanagedTextures();
                    Resources.UnloadUnusedAssets();
                });
        }

        /// <summary>
        /// Each click subscription is tied to its button's lifetime by AddTo. That is why
        /// UnRegisterEvents only has to detach the back-button handler.
        /// </summary>
        private void RegisterEvents()
        {
            view.OnBackButtonPressed += OnBackButtonPressed;

            var gameButtons = view.GetAllGameButtons();
            for (var i = 0; i < gameButtons.Length; i++)
            {
                // A copy declared inside the loop, so each subscription's closure keeps its own
                // button.
                var button = gameButtons[i];
                button.GetComponent<Button>().OnPointerClickAsObservable()
                    .Subscribe(x => { TappedButton(button); })
                    .AddTo(button);
            }
        }

        /// <summary>
        /// Locked buttons still show feedback, but they do not launch anything and leave input
        /// enabled. Assessment buttons finish their feedback before launching and check IsLocked
        /// again after the await. Other buttons start feedback and launch at once.
        /// </summary>
        private async UniTaskVoid TappedButton(GameButton button)
        {
            if (!button.IsLocked())
            {
                view.SetInteractivity(false);
            }
            if (button is AssessmentButton)
            {
                await button.ShowFeedback();
                if (!button.IsLocked())
                {
                    OnGameButtonClick(button.id, button.exerciseId);
                }
                return;
            }
            button.ShowFeedback();
            if (!button.IsLocked())
            {
                OnGameButtonClick(button.id, button.exerciseId);
            }
        }

        public void OnGameButtonClick(string id, string exerciseId)
        {
            currentGameId = id;
            
            // The loader is shown before the exercise starts so that the scene change happens
            // behind it.
            globalLoaderView
                .ShowWithDelay(0.1f)
                .Then(() => LaunchExercise(exerciseId));
        }

        private void UnRegisterEvents()
        {
            view.OnBackButtonPressed -= OnBackButtonPressed;
        }

        private void GetBuildingConfig()
        {
            currentBuilding = configProvider.GetBuildingConfig();
        }

        /// <summary>
        /// Collects the lesson ids the teacher tool reports as unlocked for the current programme.
        /// It picks the last matching lesson across all buildings of the grade, in
        /// building-then-lesson order, and unlocks progress up to it within this building. If
        /// nothing matches, no lesson is unlocked.
        /// </summary>
        private void UnlockClassLessons()
        {
            var programmeId = programmeLibrary.CurrentProgramme.Id;
            List<string> lastUnlockedLessonIds = teachersToolDataRepository.GetLastUnlockedLesson(programmeId);
            HashSet<string> lessonIdSet = new HashSet<string>(lastUnlockedLessonIds);
            Lesson lastUnlockedLesson = userService.CurrentGradeConfig.Buildings.SelectMany(b => b.Lessons)
                .LastOrDefault(l => lessonIdSet.Contains(l.LessonId));

            if (lastUnlockedLesson != null)
            {
                userService.Progress.UnlockToLesson(lastUnlockedLesson, currentBuilding);
            }
        }

        /// <summary>
        /// Clears the lock flags on the configuration objects themselves, both for each lesson and
        /// for each of its buttons.
        /// </summary>
        private void UnlockAllGames()
        {
            foreach (var lesson in currentBuilding.Lessons)
            {
                lesson.IsLocked = false;
                foreach (var button in lesson.Configuration)
                {
                    button.IsLocked = false;
                }
            }
        }
        
        /// <summary>
        /// Uses the same unlock choice as UpdateLessons but ends by building the map rather than
        /// updating progress.
        /// </summary>
        private async UniTask StartConfig()
        {
            GetBuildingConfig();
            if (userService.Profile.IsTeacher || featureFlags.UnlockAllGames)
            {
                UnlockAllGames();
            }
            else
            {
                UnlockClassLessons();
            }
            await view.ShowMap(currentBuilding);
        }

        /// <summary>
        /// Writes every queued result straight to the user service, so progress still waiting for
        /// animation, such as in homework mode, is kept when the scene closes.
        /// </summary>
        public void Dispose()
        {
            for (var i = scoreService.QueuedMinigameProgression.Count - 1; i >= 0; i--)
            {
                var data = scoreService.QueuedMinigameProgression[i];
                var currentLesson = swiper.CurrentPage;
                userService.AddExerciseProgress(data.ExerciseId, data.Score, data.Stars);
                scoreService.QueuedMinigameProgression.RemoveAt(i);
            }
            rewardProvider.ClearUnmanagedAssessmentTextures();
            UnRegisterEvents();
        }

        public async UniTask LaunchExercise(string exerciseId)
        {
            // The lesson is taken from the swiper's current page, not looked up from the exercise
            // id.
            var lesson = currentBuilding.Lessons[swiper.CurrentPage];
            // Tracking runs alongside the launch; the launch does not wait for it.
            TrackLessonStarted(lesson).Forget();
            await exerciseLaunchFactory
                .Create(exerciseId, currentBuildingId, null, lesson)
                .ExecuteAndWait(ExerciseMode.Default);
            // Reloading this scene after the exercise finishes is what brings the player back to
            // the map, where queued results are replayed.
            sceneLoader.LoadScene("GamesPerBuilding");
        }

        private void UpdateLessons()
        {
            GetBuildingConfig();
            if (userService.Profile.IsTeacher || featureFlags.UnlockAllGames)
            {
                UnlockAllGames();
            }
            else
            {
                UnlockClassLessons();
            }

            view.UpdateProgress(currentBuilding);
        }

        /// <summary>
        /// Animates the current lesson's buttons if the view reports them ready. Then, if a next
        /// lesson exists and was just unlocked, it scrolls there and animates that lesson too. The
        /// Count check keeps the next index in range.
        /// </summary>
        private async UniTask UnlockButtons()
        {
            var currentLessonIndex = scoreService.GetCurrentLessonIndex();

            if (view.ButtonsReadyToUnlock(currentLessonIndex))
            {
                view.LockJustUnlockedButtons(currentLessonIndex);
                await view.UnlockButtonsAnimation(currentLessonIndex);
            }

            if (currentBuilding.Lessons.Count > currentLessonIndex + 1 &&
                currentBuilding.Lessons[currentLessonIndex + 1].JustUnlocked)
            {
                view.LockJustUnlockedButtons(currentLessonIndex + 1);
                await swiper.MovePanelToIndex(currentLessonIndex + 1);
                await view.UnlockButtonsAnimation(currentLessonIndex + 1);
            }
        }

        /// <summary>
        /// Major path: the current lesson is an assessment whose first button was just completed.
        /// Minor path: any other case, measured against the current stage's points.
        /// </summary>
        private async UniTask CheckUpgradeReward()
        {
            var currentLessonIndex = scoreService.GetCurrentLessonIndex();
            var assessmentsBeaten = 0;
            var totalAssessmentsInBuilding = 0;
            foreach (var lesson in currentBuilding.Lessons)
            {
                if (lesson.IsAssessment)
                {
                    totalAssessmentsInBuilding++;
                }
                if (lesson.IsAssessment && lesson.IsCompleted)
                {
                    assessmentsBeaten++;
                }
            }

            // The building's final assessment, or null if the building has none.
            var lastLesson = currentBuilding.Lessons.Where(l => l.IsAssessment).LastOrDefault();
            var currentLesson = currentBuilding.Lessons[currentLessonIndex];
            // An assessment lesson's completion state is read from its first button.
            var button = currentBuilding.Lessons[currentLessonIndex].Configuration[0];

            if (currentLesson.IsAssessment && button.IsCompleted && button.JustCompleted)
            {
                var unlocked = upgradeInfoProvider.GetUnlockedMajorUpgradesForBuilding(currentBuilding);
                var unlockedCount = unlocked.Count();

                // After the final assessment, the next building is marked unlockable if it is
                // still locked. Progress is saved and the lessons are refreshed before any upgrade
                // is shown.
                if (lastLesson != null && lastLesson.IsCompleted)
                {
                    var nextBuilding = userService.GetNextBuildingProgress();
                    if(nextBuilding != null && nextBuilding.IsLocked)
                        nextBuilding.IsUnlockable = true;
                    
                    userDataProvider.SaveUserProgress(userService.Profile.PlayerGuid.Value, userService.Progress);
                    await UniTask.Delay(TimeSpan.FromSeconds(0.5));
                    UpdateLessons();
                    
                    // When assessments and major upgrades are equal in number, for example 3 and
                    // 3, the player returns to the gameworld after 1.2 seconds with no present.
                    // Otherwise the flow falls through to the locked-upgrade check.
                    if (totalAssessmentsInBuilding == currentBuilding.MajorUpgrades.Count)
                    {
                        await UniTask.Delay(TimeSpan.FromSeconds(1.2f)); 
                        globalLoaderView
                            .ShowWithDelay(0.1f)
                            .Then(() => sceneLoader.LoadSceneAsync(userService.GameworldScene))
                            .Then(() =>
                            {
                                rewardProvider.ClearUnmanagedTextures();
                                Resources.UnloadUnusedAssets();
                            });
                        return;
                    }
                }
                
                var locked = upgradeInfoProvider.GetLockedMajorUpgradesForBuilding(currentBuilding);
                if (locked.Count() > 0)
                {
                    userService.UpgradeMajorAvailable = true;
                    await ReceiveUpgrade(UpgradeType.Major);
                }
            }
            else
            {
                // Minor upgrades are considered only while no assessment in the current stage has
                // been completed.
                var currentLessons = scoreService.GetCurrentStageLessons();

                int userProgress = scoreService.GetProgressPointsCurrentStage(currentLessons);
                int userTotal = scoreService.GetTotalPointsCurrentStage(currentLessons);
                var assessmentCompleted = false;
                foreach (var lesson in currentLessons)
                {
                    if (lesson.IsAssessment && lesson.IsCompleted)
                    {
                        assessmentCompleted = true;
                        break;
                    }
                }

                if (!assessmentCompleted)
                {
                    var unlocked = upgradeInfoProvider.GetUnlockedMinorUpgradesForCurrentBuildingStage(currentBuilding);
                    var unlockedCount = unlocked.Count();
                    var locked = upgradeInfoProvider.GetLockedMinorUpgradesForCurrentBuildingStage(currentBuilding);
                    var lockedCount = locked.Count();

                    // Threshold for the next minor upgrade. With 1 already unlocked and a stage
                    // total of 50, the steps are 50 / 5 = 10, so the threshold is (1 + 1) * 10 =
                    // 20; progress of 20 or more awards the second.
                    var currentStageRewards = (unlockedCount + 1) * (userTotal / totalUpgradesPerBuildingStage);

                    // A present already on screen or an empty locked list blocks the award, and
                    // the availability flag is then cleared.
                    if (userProgress >= currentStageRewards && !collectionsSystemView.PresentActive && lockedCount > 0)
                    {
                        userService.UpgradeMinorAvailable = true;
                        await ReceiveUpgrade(UpgradeType.Minor);
                    }
                    else
                    {
                        userService.UpgradeMinorAvailable = false;
                    }
                }
            }
        }

        /// <summary>
        /// Locks input and waits 200 ms for minor or 1300 ms for major upgrades. It then takes the
        /// present data from the collections view and shows its image in the showcase. Next it
        /// flies the image to the back button and finally leaves through the back-button path.
        /// </summary>
        private async UniTask ReceiveUpgrade(UpgradeType type)
        {
            view.SetInteractivity(false);
            if(type == UpgradeType.Minor)
                await UniTask.Delay(200);
            if(type == UpgradeType.Major)
                await UniTask.Delay(1300);

            RewardData presentData = null;

            switch (type)
            {
                case UpgradeType.Minor:
                    presentData = await collectionsSystemView.UpgradeMinorPresent();
                    break;
                case UpgradeType.Major:
                    presentData = await collectionsSystemView.UpgradeMajorPresent();
                    break;
            }
            
            // Built at zero scale at the showcase's local origin, so it is invisible until the
            // showcase animates it.
            GameObject present = new GameObject();
            present.AddComponent<Image>();
            present.GetComponent<Image>().sprite = presentData.rewardImage;
            present.transform.SetParent(rewardShowcaseView.transform);
            present.transform.localPosition = Vector3.zero;
            present.transform.localScale = Vector3.zero;
            present.transform.DOKill();
            
            await rewardShowcaseView.Show(present, 0.76f, -1, false, false);
            
            await Task.Delay(1100);
            await rewardShowcaseView.Hide();
            await SentRewardToGameWorld(present);
            
            OnBackButtonPressed();
        }

        /// <summary>
        /// Reparenting with true keeps the reward's world position while it moves onto the canvas.
        /// Over the 0.6 s flight, the scale rises to 1.24 times its current value in the first half
        /// and settles at 0.75 in the second. The scale sequence runs alongside the awaited move,
        /// and the back button pulses once the reward is hidden.
        /// </summary>
        private async UniTask SentRewardToGameWorld(GameObject rewardGO)
        {
            var exitButton = view.BackButton;
            var travelTime = 0.6f;
            
            rewardGO.transform.SetParent(view.CanvasTransform, true);
            rewardGO.transform.DOKill();

            var sequence = DOTween.Sequence();
            sequence
                .Append(rewardGO.transform.DOScale(rewardGO.transform.localScale.x * 1.24f, travelTime * 0.5f)
                    .SetEase(Ease.OutSine));
            sequence
                .Append(rewardGO.transform.DOScale(0.75f, travelTime * 0.5f)
                    .SetEase(Ease.InSine));
            sequence.Play();

            await rewardGO.transform.DOMove(exitButton.transform.position, travelTime).SetEase(Ease.InSine);

            rewardGO.SetActive(false);
            await exitButton.transform.DOPunchScale(Vector3.one * 0.3f, 0.3f, 3, 0.7f);
        }

        /// <summary>
        /// Loads the stored progress and finds this lesson through its grade, building and lesson
        /// ids. The started event is sent only when no game in the lesson has an interaction or a
        /// completion.
        /// </summary>
        private async UniTaskVoid TrackLessonStarted(Lesson lesson)
        {
            var userProgress = await userDataProvider.GetUserProgressByPlayerGuid(userService.Profile.PlayerGuid.Value);
            var gradeId = lesson.Building.Grade.GradeId;
            var buildingId = lesson.Building.BuildingId;
            var lessonId = lesson.LessonId;
            LessonProgress lessonProgress = userProgress.Grades[gradeId].Buildings[buildingId].Lessons[lessonId];

            var somethingAlreadyStarted = lessonProgress.Games.Values.Any(exercise => exercise.currentInteraction > 0);
            var somethingAlreadyCompleted = lessonProgress.Games.Values.Any(exercise => exercise.IsCompleted);
            
            var lessonStarted = somethingAlreadyStarted || somethingAlreadyCompleted;
            if (lessonStarted)
            {
                return;
            }
            
            eventDispatcher.DispatchEvent(new LearnerStartedLessonEvent
            {
                LessonId = lessonId,
                LessonType = lesson.LessonType,
                BuildingId = buildingId,
                GradeId = gradeId
            });
        }
    }
}
