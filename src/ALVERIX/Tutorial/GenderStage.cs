/*
 * Covers the gender question: it plays step 12, keeps it repeating and waits until Female, Male or
 * Other is clicked. On the first call a prefilled gender skips all of this, and from then on the
 * step plays every time.
 */
using _UkraineMath.Scripts.StudentRegistration.Controller;
using _UkraineMath.Scripts.StudentRegistration.View;
using Cysharp.Threading.Tasks;
using UnityEngine.UI;

namespace ALVERIX.Tutorial
{
    public class GenderStage : TutorialScriptStage
    {
        private readonly StudentRegistrationProcessController _manager;
        private readonly StepGender _stepGender;
        /// <summary>
        /// Becomes true at the end of every Play, whether or not the step ran.
        /// </summary>
        private bool _isStepShown;
        
        private StudentRegistrationTutorialScript RegistrationContext => Context as StudentRegistrationTutorialScript;
        
        public GenderStage(TutorialController controller, TutorialScript context, StudentRegistrationProcessController manager)
            : base(controller, context)
        {
            _manager = manager;
            _stepGender = _manager._stepGender;
        }

        public override async UniTask Play()
        {
            if (!_manager.IsGenderPrefilled() || _isStepShown)
            {
                await RegistrationContext.PlayStep(Controller.Config.Steps[12]);
                Context.ActivateRepeating(Controller.Config.Steps[12]);
                // A click on any of the three buttons ends the wait; which one was chosen is not
                // read here.
                await Context.WaitForAnyButtonsClick(new Button[]
                {
                    _stepGender.Female,
                    _stepGender.Male,
                    _stepGender.Other
                });
            }

            _isStepShown = true;
        }
    }
}
