/*
 * Runs the student registration tutorial as a fixed sequence of stages, one per step of the
 * registration form. Init saves the cancellation token and builds the stages in order. Each stage
 * gets the tutorial controller, this script and the registration process controller found in the
 * scene. Play awaits each stage in turn and then hides the character, so Init must run first or
 * there are no stages to play. Stages call back into this script to wait for a valid form, either
 * by clicks on a next button or by a confirmation stream.
 */
using System;
using System.Threading;
using _UkraineMath.Scripts.StudentRegistration.Controller;
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ALVERIX.Tutorial
{
    /// <summary>
    /// Walks a student through the registration form, one stage per registration step.
    /// </summary>
    public class StudentRegistrationTutorialScript : TutorialScript
    {
        /// <summary>
        /// Back button whose visibility the stages switch through SetBackButtonVisible.
        /// </summary>
        [SerializeField] private Button _backButton;

        /// <summary>
        /// Saved in Init so the confirmation wait in WaitForValidForm can be cancelled with the
        /// tutorial.
        /// </summary>
        private CancellationToken _cancellationToken;
        private TutorialScriptStage[] _stages;

        public override void Init(TutorialController controller, TutorialStepPlayer stepPlayer, CancellationToken ct)
        {
            base.Init(controller, stepPlayer, ct);
            _cancellationToken = ct;
            // A single lookup whose result every stage shares; it is null if the scene has no such
            // controller.
            var manager = FindObjectOfType<StudentRegistrationProcessController>();
            // The array order is the order in which Play runs the stages.
            _stages = new TutorialScriptStage[]
            {
                new AgreementStage(controller, this, manager),
                new NameStage(controller, this, manager),
                new NeedPasswordStage(controller, this, manager),
                new PasswordStage(controller, this, manager),
                new EmailStage(controller, this, manager),
                new AgeStage(controller, this, manager),
                new GenderStage(controller, this, manager),
                new AvatarStage(controller, this, manager),
            };
        }

        public override async UniTask Play()
        {
            foreach (var stage in _stages)
            {
                await stage.Play();
            }
            // Runs only after the last stage's Play has completed.
            await StepPlayer.HideCharacter();
        }

        /// <summary>
        /// Waits for a click on the step's next button while its form is valid.
        /// </summary>
        public async UniTask WaitForValidForm(Button next, Func<bool> notValid)
        {
            // A do-while loop always awaits at least one click. The check runs after each click,
            // so invalid input costs another click rather than ending the wait.
            do
            {
                await WaitForButtonClick(next);
            } while (notValid());
        }

        public async UniTask WaitForValidForm(IObservable<Unit> confirmed)
        {
            // FirstOrDefault ends the wait on the first signal, or when the stream completes
            // without one. A cancelled token makes the await throw instead.
            await confirmed.FirstOrDefault().ToUniTask(cancellationToken: _cancellationToken);
            // Skipped when the wait above is cancelled, because the await then throws.
            DeactivateRepeating();
        }

        public void SetBackButtonVisible(bool isVisible)
        {
            _backButton.gameObject.SetActive(isVisible);
        }
    }
}
