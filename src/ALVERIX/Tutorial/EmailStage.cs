/*
 * Walks the user through the email question: steps 6 and 7 play and repeat until Agree or Decline
 * is clicked, and only after Agree does step 8 play and the stage wait for confirmation. On the
 * first call the whole sequence is skipped if the email is prefilled.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine.UI;
using _UkraineMath.Scripts.StudentRegistration.Controller;

namespace ALVERIX.Tutorial
{
    public class EmailStage : TutorialScriptStage
    {
        private readonly StudentRegistrationProcessController _manager;
        private readonly StepEmail _stepEmail;
        /// <summary>
        /// True after the first Play, so later calls ignore the prefill check.
        /// </summary>
        private bool _isStepShown;

        private StudentRegistrationTutorialScript RegistrationContext => Context as StudentRegistrationTutorialScript;
        
        public EmailStage(TutorialController controller, TutorialScript context, StudentRegistrationProcessController manager)
            : base(controller, context)
        {
            _manager = manager;
            _stepEmail = _manager._stepEmail;
        }

        public override async UniTask Play()
        {
            if (!_manager.IsEmailPrefilled() || _isStepShown)
            {
                await RegistrationContext.PlayStep(Controller.Config.Steps[6]);
                await RegistrationContext.PlayStep(Controller.Config.Steps[7]);
                
                Context.ActivateRepeating(Controller.Config.Steps[6], Controller.Config.Steps[7]);
                await Context.WaitForAnyButtonsClick(new List<Button> { _stepEmail.Decline, _stepEmail.Agree });
                
                // Read after the click; on Decline the stage ends without step 8.
                if (_stepEmail.HasAgreed)
                {
                    await RegistrationContext.PlayStep(Controller.Config.Steps[8]);
                    Context.ActivateRepeating(Controller.Config.Steps[8]);
                    // Waits on the Confirmed control alone, with no not-valid counterpart passed.
                    await RegistrationContext.WaitForValidForm(_stepEmail.Confirmed);
                }
            }

            _isStepShown = true;
        }
    }
}
