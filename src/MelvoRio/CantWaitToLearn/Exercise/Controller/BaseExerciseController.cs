/*
 * Drives one exercise scene from start to result. Start registers the completion event and the
 * exit path, sets up the progress bar and hides the global loader. It then launches the configured
 * interactions one at a time, waiting on each one's state before tallying mistakes and success,
 * advancing the bar and unloading it. Three paths end the run: finishing the loop, leaving through
 * the settings modal, and a CompleteExerciseEvent that skips ahead. All of them end in Finish,
 * which sets the shared finished flag and completes the injected result source.
 */
using Cysharp.Threading.Tasks;
using Syvovo.Events;
using Syvovo.ScreenTransition;
using UniRx;
using UnityEngine;
using MelvoRio.CantWaitToLearn.App;
using MelvoRio.CantWaitToLearn.Exercise.Model;
using MelvoRio.CantWaitToLearn.Exercise.ProgressionSystem;
using MelvoRio.CantWaitToLearn.Exercise.View;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.Interactions.BaseInteraction;
using MelvoRio.CantWaitToLearn.Score;
using MelvoRio.CantWaitToLearn.TeachersTool;
using MelvoRio.CantWaitToLearn.User.Services;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Exercise.Controller
{
    /// <summary>
    /// Runs an ordered exercise: its interactions one after another, then records the score and
    /// completes the launch's completion source with the result.
    /// </summary>
    public class BaseExerciseController : MonoBehaviour
    {
        [Inject] protected OrderedExerciseConfig config;
        [Inject] protected ExerciseLaunchArgs args;
        [Inject] protected UniTaskCompletionSource<ExerciseResult> resultSource;
        [Inject] protected InteractionLaunchCommand.Factory interactionLaunchFactory;
        [Inject] protected IScoreService scoreService;
        [Inject] protected IUserService userService;
        [Inject] protected IEventDispatcher eventDispatcher;
        [Inject] protected ExerciseProgressionSystemController progression;
        [Inject] protected ExerciseSettingsController settingsController;
        [Inject] protected ExerciseSettingsModal settingsModal;
        [Inject] protected ITeacherToolStudentDataRepository teacherToolStudentDataRepository;
        [Inject] protected IGradeDataProvider gradeDataProvider;
        [Inject(Optional = true)] protected ExerciseView exerciseView;
        [Inject(Id = LoaderInstances.GlobalLoader)] protected FadeLoaderView globalLoaderView;

        /// <summary>
        /// The launcher of the interaction now on screen, kept so UnloadInteraction can unload it;
        /// it is null when none is loaded.
        /// </summary>
        private IInteractionLauncher currentLauncher;
        /// <summary>
        /// Set by Finish. The loop, CompleteExercise, LeaveExercise and the event handler all check
        /// it first, so a result is produced only once and the loop stops waiting.
        /// </summary>
        private bool finished;
        private bool isAssessment;
        private int finishedInteractions;
        private int mistakesMade;

        protected async UniTaskVoid Start()
        {
            userService.LastExerciseId = args.ExerciseId;
            // The exercise counts as an assessment only when it was launched from a lesson marked
            // as one; a null lesson means it is not an assessment.
            isAssessment = args.Lesson != null && args.Lesson.IsAssessment;
            eventDispatcher.AddEventListener<CompleteExerciseEvent>(OnCompleteExercise);
            settingsController.OnExitExercise.Subscribe(_ => LeaveExercise().Forget()).AddTo(this);
            if (exerciseView != null) exerciseView.BackButton.onClick.AddListener(settingsModal.Show);

            await progression.Initialize(scoreService.IsExerciseCompleted(args.ExerciseId), isAssessment);
            await globalLoaderView.HideAsync();

            var success = true;
            var interactions = config.Interactions;
            // Besides reaching the end of the list, the loop stops when finished has been set from
            // outside, for example by leaving or by the completion event.
            for (var i = 0; i < interactions.Length && !finished; i++)
            {
                var data = await LaunchInteraction(interactions[i].InteractionId, i == 0);
                // Waits until the interaction reaches Completed or GiveFeedbackFail, or until the
                // exercise is finished elsewhere. Returning right after that skips the tallies,
                // because the other path has already set or abandoned the result.
                await UniTask.WaitUntil(() => finished || data.StateRX.Value == InteractionState.Completed || data.StateRX.Value == InteractionState.GiveFeedbackFail);
                if (finished) return;
                finishedInteractions++;
                mistakesMade += data.MistakesMade;
                success &= data.IsSuccess;
                // Passes i + 1 done out of the total, so after the second of four interactions the
                // bar gets 2 and 4.
                await progression.UpdateProgression(i + 1, interactions.Length);
                await UnloadInteraction();
            }
            await CompleteExercise(success);
        }

        private UniTask<BaseInteractionData> LaunchInteraction(string interactionId, bool isFirst)
        {
            var source = new UniTaskCompletionSource<BaseInteractionData>();
            var command = interactionLaunchFactory.Create(interactionId, isFirst, 0, isAssessment);
            // Bridges the launcher's promise to a UniTask, so a failed launch faults the task
            // awaited in Start.
            command.Execute().Then(data => { source.TrySetResult(data); }).Catch(e => source.TrySetException(e));
            // Stored right after Execute so that an exit or skip during the interaction can unload
            // it.
            currentLauncher = command.Launcher;
            return source.Task;
        }

        private UniTask UnloadInteraction()
        {
            var source = new UniTaskCompletionSource();
            if (currentLauncher == null) return UniTask.CompletedTask;
            currentLauncher.Unload().Then(() => { source.TrySetResult(); }).Catch(e => source.TrySetException(e));
            // Cleared before the unload finishes, so a later call does not unload the same
            // launcher a second time.
            currentLauncher = null;
            return source.Task;
        }

        private async UniTask CompleteExercise(bool success)
        {
            if (finished) return;
            // Records the score from the progress bar's current reward array and the interaction
            // and mistake counts gathered so far.
            scoreService.UpdateMinigameProgression(args.ExerciseId, args.BuildingId, progression.CurrentRewardArray,
                finishedInteractions, mistakesMade, isAssessment);
            teacherToolStudentDataRepository.PostMetric("completed bubble", gradeDataProvider.LessonByExerciseId(args.ExerciseId).LessonId, args.ExerciseId, "1").Forget();
            await progression.ShowFruitReward();
            Finish(ExerciseResult.CompletionState.Complete, success ? ExerciseResult.SuccessState.Passed : ExerciseResult.SuccessState.Failed);
        }

        private async UniTaskVoid LeaveExercise()
        {
            if (finished) return;
            await UnloadInteraction();
            Finish(ExerciseResult.CompletionState.Incomplete, ExerciseResult.SuccessState.Unknown);
        }

        private void OnCompleteExercise(CompleteExerciseEvent evt)
        {
            if (finished) return;
            // A skip counts as every configured interaction done, with the event's mistake count,
            // and SkipToEnd always completes it as passed.
            finishedInteractions = config.Interactions.Length;
            mistakesMade = evt.MistakesMade;
            SkipToEnd().Forget();
        }

        private async UniTaskVoid SkipToEnd()
        {
            await UnloadInteraction();
            await CompleteExercise(true);
        }

        private void Finish(ExerciseResult.CompletionState completion, ExerciseResult.SuccessState success)
        {
            // Set before the result is handed over, so any later call to the guarded methods
            // returns early.
            finished = true;
            eventDispatcher.RemoveEventListener<CompleteExerciseEvent>(OnCompleteExercise);
            resultSource.TrySetResult(new ExerciseResult { CompletionStatus = completion, SuccessStatus = success });
        }

        protected virtual void OnDestroy()
        {
            // Also removes the listener when the scene goes away before Finish has run.
            eventDispatcher?.RemoveEventListener<CompleteExerciseEvent>(OnCompleteExercise);
        }
    }
}
