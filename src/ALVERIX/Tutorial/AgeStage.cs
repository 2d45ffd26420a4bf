/*
 * Runs the age part of the registration tutorial: it plays step 11, keeps it repeating and waits
 * until the age form gives a valid result. On the first call the step is skipped when the manager
 * reports the age as prefilled, and from then on it plays on every call.
 */
using Cysharp.Threading.Tasks;
using _UkraineMath.Scripts.StudentRegistration.Controller;
using _UkraineMath.Scripts.StudentRegistration.View;

namespace ALVERIX.Tutorial
{
    public class AgeStage : TutorialScriptStage
    {
        private readonly StudentRegistrationProcessController _manager;
        private readonly StepAge _stepAge;
        /// <summary>
        /// Set at the end of the first Play, so a later Play shows the step even when the age is
        /// prefilled.
        /// </summary>
        private bool _isStepShown;
        
        private StudentRegistrationTutorialScript RegistrationContext => Context as StudentRegistrationTutorialScript;
        
        public AgeStage(TutorialController controller, TutorialScript context, StudentRegistrationProcessController manager)
            : base(controller, context)
        {
            _manager = manager;
            _stepAge = _manager._stepAge;
        }

        public override async UniTask Play()
        {
            if (!_manager.IsAgePrefilled() || _isStepShown)
            {
                await RegistrationContext.PlayStep(Controller.Config.Steps[11]);
                Context.ActivateRepeating(Controller.Config.Steps[11]);
                await RegistrationContext.WaitForValidForm(_stepAge.Next, _stepAge.NotValid);
            }

            _isStepShown = true;
        }
    }
}
