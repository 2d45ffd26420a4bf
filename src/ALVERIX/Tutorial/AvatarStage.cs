/*
 * Guides the avatar choice: it plays steps 15 and 16 in turn, sets both to repeat, and waits until
 * the avatar form gives a valid result. Unlike the other profile stages it has no prefill check,
 * so it runs the same way on every call.
 */
using Cysharp.Threading.Tasks;
using _UkraineMath.Scripts.StudentRegistration.Controller;
using _UkraineMath.Scripts.StudentRegistration.View;

namespace ALVERIX.Tutorial
{
    public class AvatarStage : TutorialScriptStage
    {
        private readonly StudentRegistrationProcessController _manager;
        private readonly StepAvatarSelection _stepAvatar;
        
        private StudentRegistrationTutorialScript RegistrationContext => Context as StudentRegistrationTutorialScript;

        public AvatarStage(TutorialController controller, TutorialScript context, StudentRegistrationProcessController manager)
            : base(controller, context)
        {
            _manager = manager;
            _stepAvatar = _manager._stepAvatarSelection;
        }

        public override async UniTask Play()
        {
            await RegistrationContext.PlayStep(Controller.Config.Steps[15]);
            await RegistrationContext.PlayStep(Controller.Config.Steps[16]);
            Context.ActivateRepeating(Controller.Config.Steps[15], Controller.Config.Steps[16]);
            // The parental-gate skip flag is set only after both narration steps have finished.
            _stepAvatar.SkipParentalGate = true;
            await RegistrationContext.WaitForValidForm(_stepAvatar.Next, _stepAvatar.NotValid);
        }
    }
}
