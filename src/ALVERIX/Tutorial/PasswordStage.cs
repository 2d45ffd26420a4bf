/*
 * Shows the password form only when the user agreed on the password question: it plays step 5,
 * keeps it repeating and waits for a valid password. Like NeedPasswordStage, it is skipped on the
 * first call if a password is prefilled, so a prefilled password bypasses both stages together.
 */
using Cysharp.Threading.Tasks;
using _UkraineMath.Scripts.StudentRegistration.Controller;
using _UkraineMath.Scripts.StudentRegistration.View;

namespace ALVERIX.Tutorial
{
    public class PasswordStage : TutorialScriptStage
    {
        private readonly StudentRegistrationProcessController _manager;
        /// <summary>
        /// Only read for its HasAgreed answer; this stage does not show that view.
        /// </summary>
        private readonly StepDoYouNeedPassword _stepNeedPassword;
        private readonly StepPassword _stepPassword;
        private bool _isStepShown;
        
        private StudentRegistrationTutorialScript RegistrationContext => Context as StudentRegistrationTutorialScript;
        
        public PasswordStage(TutorialController controller, TutorialScript context, StudentRegistrationProcessController manager)
            : base(controller, context)
        {
            _manager = manager;
            _stepNeedPassword = _manager._stepDoYouNeedPassword;
            _stepPassword = _manager._stepPassword;
        }

        public override async UniTask Play()
        {
            if (!_manager.IsPasswordPrefilled() || _isStepShown)
            {
                // If Decline was clicked, nothing plays, but the stage still counts as shown.
                if (_stepNeedPassword.HasAgreed)
                {
                    await RegistrationContext.PlayStep(Controller.Config.Steps[5]);
                    Context.ActivateRepeating(Controller.Config.Steps[5]);
                    await RegistrationContext.WaitForValidForm(_stepPassword.Next, _stepPassword.NotValid);
                }
            }

            _isStepShown = true;
        }
    }
}
