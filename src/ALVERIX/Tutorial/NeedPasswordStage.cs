/*
 * Asks whether a password is wanted: steps 3 and 4 play in turn and repeat until Agree or Decline
 * is clicked. The answer stays in the view's HasAgreed, which PasswordStage reads from the same
 * manager field to decide whether to show the password form. On the first call the stage is
 * skipped when a password is prefilled.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine.UI;
using _UkraineMath.Scripts.StudentRegistration.Controller;
using _UkraineMath.Scripts.StudentRegistration.View;

namespace ALVERIX.Tutorial
{
    public class NeedPasswordStage : TutorialScriptStage
    {
        private readonly StudentRegistrationProcessController _manager;
        private readonly StepDoYouNeedPassword _stepNeedPassword;
        private bool _isStepShown;
        
        private StudentRegistrationTutorialScript RegistrationContext => Context as StudentRegistrationTutorialScript;
        
        public NeedPasswordStage(TutorialController controller, TutorialScript context, StudentRegistrationProcessController manager)
            : base(controller, context)
        {
            _manager = manager;
            _stepNeedPassword = _manager._stepDoYouNeedPassword;
        }

        public override async UniTask Play()
        {
            if (!_manager.IsPasswordPrefilled() || _isStepShown)
            {
                await RegistrationContext.PlayStep(Controller.Config.Steps[3]);
                await RegistrationContext.PlayStep(Controller.Config.Steps[4]);
                Context.ActivateRepeating(Controller.Config.Steps[3], Controller.Config.Steps[4]);
                await Context.WaitForAnyButtonsClick(new List<Button>
                {
                    _stepNeedPassword.Decline, 
                    _stepNeedPassword.Agree
                });
            }

            // Set even when the step was skipped, so every later call shows it.
            _isStepShown = true;
        }
    }
}
