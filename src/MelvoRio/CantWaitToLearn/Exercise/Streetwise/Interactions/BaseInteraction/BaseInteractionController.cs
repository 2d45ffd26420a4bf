/*
 * Generic base behaviour for one interaction. Start awaits the subclass Init, then wires reactive
 * subscriptions and plays the instruction audio. SubmitAnswer updates the correct or mistake
 * counters, checks whether the interaction should end, blocks input where needed and triggers
 * feedback. Completion, whether from answers, a debug CompleteInteractionEvent or running out of
 * attempts, sets the interaction state. It then writes the result into the pupil's programme →
 * lesson → exercise → interaction progress record and posts it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using Syvovo.DebugMenu.Events;
using Syvovo.Events;
using UniRx;
using UnityEngine;
using MelvoRio.CantWaitToLearn.Audio;
using MelvoRio.CantWaitToLearn.Exercise;
using MelvoRio.CantWaitToLearn.Exercise.Model;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.Interactions;
using MelvoRio.CantWaitToLearn.Interactions.BaseInteraction;
using MelvoRio.CantWaitToLearn.Interactions.Shared.AttemptSystem;
using MelvoRio.CantWaitToLearn.Interactions.Shared.Feedback;
using MelvoRio.CantWaitToLearn.Interactions.Shared.InteractionLaunch;
using MelvoRio.CantWaitToLearn.Interactions.Shared.ProgressionSystem;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.TeachersTool;
using MelvoRio.CantWaitToLearn.TeachersTool.Model;
using MelvoRio.CantWaitToLearn.User.Services;
using MelvoRio.CantWaitToLearn.Utils;
using Zenject;
using Random = System.Random;

namespace MelvoRio.CantWaitToLearn.Exercise.Streetwise.Interactions.BaseInteraction
{
    public class
        BaseInteractionController<T> : MonoBehaviour where T : MelvoRio.CantWaitToLearn.Interactions.BaseInteraction.BaseInteractionData
    {
        [Inject] protected T data;
        [Inject] protected InteractionLaunchArgs launchArgs;
        [Inject] protected IEventDispatcher eventDispatcher;
        [Inject] protected AttemptSystemController attemptSystemController;
        [Inject] protected InteractionProgressionSystemController interactionProgressionSystemController;
        [Inject] protected FeedbackSystemController feedbackSystemController;
        [Inject] protected AudioController audioController;
        [Inject] protected MiniGameInstructor instructor;
        [Inject] protected BaseInstructionProvider instructionProvider;
        [Inject] ExerciseInteractionBlockView interactionBlocker;
        [Inject] IUserService userService;
        [Inject] private ProgrammeLibrary programmeLibrary;
        [Inject] private ITeachersToolDataRepository _teachersToolDataRepository;
        [Inject] private IGradeDataProvider gradeDataProvider;


        [Inject] protected ExerciseConfigProvider configProvider;


        [Inject] private ITeacherToolStudentDataRepository _teacherToolStudentDataRepository;

        /// <summary>
        /// Only assessments can fail, and only once mistakes exceed TotalLives, e.g. 4 mistakes
        /// with 3 lives.
        /// </summary>
        protected bool HasFailed => launchArgs.IsAssessment &&
                                    attemptSystemController.CurrentMistakesRX.Value > data.TotalLives;

        /// <summary>
        /// Set by CompleteInteraction. It stops blocked-tap bounces and makes correct answers block
        /// input.
        /// </summary>
        protected bool isCompleted;

        /// <summary>
        /// Init is awaited first so subclass setup finishes before subscriptions and instructions
        /// start.
        /// </summary>
        public async UniTaskVoid Start()
        {
            await Init();
            Subscribe();
            PlayInstructionAudio();
            eventDispatcher.AddEventListener<CompleteInteractionEvent>(CompleteInteraction);
        }

        private void PlayInstructionAudio()
        {
            // Subscribed before playing so the end of these instructions reaches
            // OnInstructionsFinished.
            instructor.InstructionFinishedRX.Subscribe(_ => { OnInstructionsFinished(); });
            
            PlayInstructions(instructionProvider.GetInstructionEntries(launchArgs.IsFirstInteraction), false);
        }

        protected void CompleteInteraction(CompleteInteractionEvent _)
        {
            // Submits one correct answer per required answer, e.g. three calls when
            // TotalCorrectAnswers is 3. The equality check in IsCompletedCheck fires on the call
            // that reaches the total.
            for (int i = 1; i <= interactionProgressionSystemController.TotalCorrectAnswers; i++)
            {
                SubmitAnswer(true);
            }
        }

        protected virtual void OnDestroy()
        {
            ImageLoadUtils.ClearUnmanagedTextures();
            UnblockInteraction();
            
            instructor.StopInstructions();
            if (instructor != null)
            {
                Destroy(instructor.gameObject);
            }

            eventDispatcher.RemoveEventListener<CompleteInteractionEvent>(CompleteInteraction);
        }

        /// <summary>
        /// Hook for subclasses; the base does nothing.
        /// </summary>
        protected virtual UniTask Init()
        {
            return UniTask.CompletedTask;
        }

        protected virtual void PlayInstructions(List<IPlayableEntry> playableEntries = null, bool allowRepeat = true, bool storeAsPreviousPlayedEntry = true)
        {
            // With no entries given, falls back to the provider's entries. If there are still
            // none, or the instructor declines to play, InstructionsCompleted is set at once so
            // nothing waits on it.
            if (playableEntries == null || playableEntries.Count == 0)
            {
                playableEntries = instructionProvider.GetInstructionEntries(launchArgs.IsFirstInteraction);
            }
            if (playableEntries == null || playableEntries.Count == 0)
            {
                data.InstructionsCompleted.Value = true;
                feedbackSystemController.OnNoInstructions();
                return;
            }
            
            if(instructor.PlayInstructions(playableEntries, allowRepeat, storeAsPreviousPlayedEntry))
            {
                feedbackSystemController.OnInstructionsStarted();
            }
            else
            {
                data.InstructionsCompleted.Value = true;
                feedbackSystemController.OnNoInstructions();
            }
        }

        protected virtual void OnInstructionsFinished()
        {
            data.InstructionsCompleted.Value = true;
            feedbackSystemController.OnInstructionsFinished();
        }


        protected virtual void Subscribe()
        {
            // Only a true failure signal resets MistakesMade and moves on to OnNoAttemptsLeft.
            attemptSystemController.OnInteractionFailedRX.Where(x => x.Equals(true))
                .Subscribe(x =>
                {
                    data.MistakesMade = 0;
                    OnNoAttemptsLeft();
                }).AddTo(this);

            interactionBlocker.OnBlockedTapRX.Subscribe(x =>
            {
                if (!isCompleted)
                {
                    feedbackSystemController.Bounce();
                }
            }).AddTo(this);
        }

        protected void SubmitAnswer(bool isCorrect)
        {
            // Counters change first so the end and block checks below see the new values.
            if (isCorrect)
            {
                interactionProgressionSystemController.CorrectAnswersRX.Value++;
            }
            else
            {
                attemptSystemController.CurrentMistakesRX.Value++;
                // Posts a "mistake" metric of "1" for the current lesson and exercise without
                // awaiting it.
                _teacherToolStudentDataRepository.PostMetric("mistake", gradeDataProvider.LessonByExerciseId(userService.LastExerciseId).LessonId, userService.LastExerciseId, "1").Forget();
            }

            // Not awaited. With the base CompleteFeedback, which finishes at once,
            // CompleteInteraction has already set isCompleted before the block check runs.
            CheckIfInteractionShouldEnd().Forget();
            CheckIfBlockInteractionAfteAnswer(isCorrect);
            feedbackSystemController.GiveFeedBack(isCorrect);
        }
        
        public bool HasMultipleCorrectAnswers()
        {
            return interactionProgressionSystemController.TotalCorrectAnswers > 1;
        }

        protected void CheckIfBlockInteractionAfteAnswer(bool isCorrect)
        {
            // Input stays open for a correct answer before completion and for any wrong answer in
            // an assessment.
            if ((isCorrect && !isCompleted) || (!isCorrect && launchArgs.IsAssessment))
            {
                return;
            }

            BlockInteraction();

            if (!isCorrect)
            {
                // Outside assessments, a wrong answer blocks input for 1.1 seconds.
                interactionBlocker.DeactivateWithDelay(1.1f);
            }
        }

        public void BlockInteraction()
        {
            interactionBlocker.Activate();
        }

        public void UnblockInteraction()
        {
            if (interactionBlocker != null)
            {
                interactionBlocker.Deactivate();
            }
        }

        protected virtual void OnNoAttemptsLeft()
        {
            // Shows the correct answers, then completes as a failure after 2 seconds. The timer is
            // bound to this component.
            data.StateRX.Value = InteractionState.ShowCorrectAnswers;
            Observable.Timer(System.TimeSpan.FromSeconds(2))
                .Subscribe(x =>
                {
                    CompleteInteraction(false);
                }).AddTo(this);
        }


        protected async UniTask CheckIfInteractionShouldEnd()
        {
            if (!IsCompletedCheck())
            {
                return;
            }

            // Input is blocked before the feedback await so no further answers arrive meanwhile.
            BlockInteraction();

            var wasSuccess = !HasFailed;
            await CompleteFeedback(wasSuccess);
            CompleteInteraction(wasSuccess);
        }

        /// <summary>
        /// Last mistake count seen by IsCompletedCheck, so each new mistake is noticed once.
        /// </summary>
        private int currentMistakes;

        /// <summary>
        /// Has a side effect: it records the latest mistake count. In an assessment, the first new
        /// mistake ends the interaction, and it counts as a success unless HasFailed holds.
        /// </summary>
        protected virtual bool IsCompletedCheck()
        {
            var mistakeMade = false;
            if (attemptSystemController.CurrentMistakesRX.Value > currentMistakes)
            {
                currentMistakes = attemptSystemController.CurrentMistakesRX.Value;
                mistakeMade = true;
            }

            return interactionProgressionSystemController.CorrectAnswersRX.Value ==
                   interactionProgressionSystemController.TotalCorrectAnswers ||
                   (mistakeMade && launchArgs.IsAssessment);
        }

        protected virtual UniTask CompleteFeedback(bool success)
        {
            return UniTask.CompletedTask;
        }

        public async UniTask PreCompleteWait()
        {
            // Waits one second on a Task delay.
            await Task.Delay(1000);
        }

        protected void CompleteInteraction(bool success)
        {
            isCompleted = true;
            data.IsSuccess = success;
            instructor.StopInstructions();

            // Success shows the completed state; otherwise the fail feedback state.
            data.StateRX.Value = success ? InteractionState.Completed : InteractionState.GiveFeedbackFail;

            var currentLives = attemptSystemController.CurrentLivesRX.Value;
            data.MistakesMade = attemptSystemController.CurrentMistakesRX.Value;
            // Attempts are shown out of MaxLives plus BonusLives, e.g. 3 plus 1 gives 4.
            feedbackSystemController.SetAttempts(currentLives, attemptSystemController.MaxLives + launchArgs.BonusLives);
            
            
            UploadInteractionProgress(success, data.MistakesMade);
        }
        
        /// <summary>
        /// Finds or creates, level by level, the lesson, exercise and interaction entries inside
        /// the pupil's programme record. It stores this result and posts the whole programme
        /// record.
        /// </summary>
        private void UploadInteractionProgress(bool isCompleted, int mistakesMade)
        {
            var userId = userService.Profile.PlayerGuid.Value.ToString();
            var programmeId = programmeLibrary.CurrentProgramme.Id;
            
            // The pupil's first result in a programme creates their progress record, so the lookup below
            // finds one.
            if (!_teacherToolStudentDataRepository.GetProgrammeProgress(programmeId).Any(p => p.StudentId == userId))
            {
                var newProgress = new ProgressDataDTO()
                {
                    uuid = System.Guid.NewGuid()
                        .ToString(),
                    StudentId = userId,
                    ProgrammeId = programmeId,
                    Lessons = new List<LessonProgress>()
                };
                var progressDTO = new ProgressDTO(uuid: System.Guid.NewGuid().ToString(),studentId: userId, programmeId: programmeId, data: newProgress);
                _teacherToolStudentDataRepository.Data.Progress.Add(progressDTO);
            }

            // The pupil's record for this programme, created above if it was absent.
            var progressForCurrentProgramme = _teacherToolStudentDataRepository.GetProgrammeProgress(programmeId)
                .FirstOrDefault(p => p.StudentId == userId);
            var currentLesson = gradeDataProvider.LessonByExerciseId(userService.LastExerciseId);
            var lessonProgress = progressForCurrentProgramme.Lessons?.Find(l => l.LessonId == currentLesson.LessonId);
            if (lessonProgress == null)
            {
                lessonProgress = new LessonProgress()
                {
                    LessonId = currentLesson.LessonId,
                    Exercises = new List<ExerciseProgress>()
                };
                progressForCurrentProgramme.Lessons.Add(lessonProgress);
            }
            var exerciseProgress = lessonProgress.Exercises.Find(e => e.ExerciseId == userService.LastExerciseId);
            if (exerciseProgress == null)
            {
                exerciseProgress = new ExerciseProgress()
                {
                    Interactions = new List<InteractionProgress>() { }
                };
                lessonProgress.Exercises.Add(exerciseProgress);
            }
            // Set on every call; a newly created exercise entry gets its id only here.
            exerciseProgress.ExerciseId = userService.LastExerciseId;
            var currentInteractionId = data.InteractionId;
            var currentInteraction = exerciseProgress.Interactions.Find(i => i.InteractionId == currentInteractionId);
            
            if (currentInteraction == null)
            {
                currentInteraction = new InteractionProgress()
                {
                    InteractionId = currentInteractionId
                };
                exerciseProgress.Interactions.Add(currentInteraction);
            }
            
            // Overwritten each time, so the latest completion of this interaction is what gets
            // posted.
            currentInteraction.Mistakes = mistakesMade;
            currentInteraction.IsCompleted = isCompleted;

            _teachersToolDataRepository.PostProgress(new ProgressDTO(progressForCurrentProgramme));
        }
    }
}
