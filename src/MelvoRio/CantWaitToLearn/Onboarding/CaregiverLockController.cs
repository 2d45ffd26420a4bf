using System;
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Onboarding
{
    /// <summary>
    /// Runs the parental gate of its CaregiverLockView. A right answer is shown as feedback, then
    /// reported on OnCorrectAnswerAfterFeedback and as the result of a pending request; a wrong
    /// answer asks a new question. Back cancels a pending request.
    /// </summary>
    public class CaregiverLockController : MonoBehaviour
    {
        public enum LockResult
        {
            Correct,
            Cancelled,
        }

        private const float FeedbackSeconds = 0.5f;

        private readonly Subject<bool> correctAnswerAfterFeedback = new Subject<bool>();
        private CaregiverLockView view;
        private UniTaskCompletionSource<LockResult> pending;

        public IObservable<bool> OnCorrectAnswerAfterFeedback => correctAnswerAfterFeedback;

        [Inject]
        private void Construct(CaregiverLockView lockView)
        {
            view = lockView;
            view.AnswerChosen += OnAnswerChosen;
            view.BackClicked += OnBackClicked;
        }

        private void OnDestroy()
        {
            if (view == null) return;
            view.AnswerChosen -= OnAnswerChosen;
            view.BackClicked -= OnBackClicked;
        }

        /// <summary>
        /// Opens the gate and waits for a right answer or a cancel. The other options of the
        /// original gate (verifying only when locked, the reset-password screen, the tutorial and
        /// brain exercises) don't change this gate.
        /// </summary>
        public async UniTask<LockResult> RequestLockAndWaitForResult(bool canCancel = true, bool onlyVerifyIfLocked = false,
            bool showResetPasswordScreen = false, bool includeTutorial = false, bool enableBrainExercises = false)
        {
            if (pending != null) return await pending.Task;
            var request = pending = new UniTaskCompletionSource<LockResult>();
            view.SetBackButtonVisible(canCancel);
            view.ShowFeedback("");
            view.gameObject.SetActive(true);
            var result = await request.Task;
            if (pending == request)
            {
                pending = null;
                view.gameObject.SetActive(false);
            }
            return result;
        }

        public void ResetToggles()
        {
            view.ResetToggles();
        }

        private void OnAnswerChosen(bool correct)
        {
            OnAnswerChosenAsync(correct).Forget();
        }

        private async UniTask OnAnswerChosenAsync(bool correct)
        {
            view.ShowFeedback(correct ? "Правильно!" : "Неправильно, спробуйте ще раз.");
            await UniTask.Delay(TimeSpan.FromSeconds(FeedbackSeconds));
            if (this == null || view == null) return;
            if (!correct)
            {
                view.NewQuestion();
                return;
            }
            view.ShowFeedback("");
            correctAnswerAfterFeedback.OnNext(true);
            pending?.TrySetResult(LockResult.Correct);
        }

        private void OnBackClicked()
        {
            if (pending != null)
            {
                pending.TrySetResult(LockResult.Cancelled);
                return;
            }
            view.gameObject.SetActive(false);
        }
    }
}
