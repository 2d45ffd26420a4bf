/*
 * Covers the name field: it plays step 2, keeps it repeating and waits until the name form gives a
 * valid result. A prefilled name skips this on the first call only.
 */
using Cysharp.Threading.Tasks;
using _UkraineMath.Scripts.StudentRegistration.Controller;
using _UkraineMath.Scripts.StudentRegistration.View;

namespace ALVERIX.Tutorial
{
    public class NameStage : TutorialScriptStage
    {
        private readonly StudentRegistrationProcessController _manager;
        private readonly StepName _stepName;
        private bool _isStepShown;
        
        private StudentRegistrationTutorialScript RegistrationContext => Context as StudentRegistrationTutorialScript;

        public NameStage(TutorialController controller, TutorialScript context, StudentRegistrationProcessController manager)
            : base(controller, context)
        {
            _manager = manager;
            _stepName = _manager._stepName;
        }

        public override async UniTask Play()
        {
            // With a prefilled name, the first Play skips the step but still sets _isStepShown, so
            // a second Play shows it.
            if (!_manager.IsNamePrefilled() || _isStepShown)
            {
                await RegistrationContext.PlayStep(Controller.Config.Steps[2]);
                Context.ActivateRepeating(Controller.Config.Steps[2]);
                await RegistrationContext.WaitForValidForm(_stepName.Next, _stepName.NotValid);
            }

            _isStepShown = true;
        }
    }
}
