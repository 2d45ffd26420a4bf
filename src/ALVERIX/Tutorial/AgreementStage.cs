/*
 * Opens the registration tutorial: it plays the start sound, shows and initialises the agreement
 * view, and runs the manager's parental gate. It then narrates step 1 and waits for Agree or
 * Decline. Step 0 is started alongside the gate, and the back button is hidden only while the gate
 * is awaited.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using ALVERIX;
using UnityEngine.UI;
using _UkraineMath.Scripts.StudentRegistration.Controller;
using _UkraineMath.Scripts.StudentRegistration.View;

namespace ALVERIX.Tutorial
{
    public class AgreementStage : TutorialScriptStage
    {
        private readonly StudentRegistrationProcessController _manager;
        private readonly StepAgreement _stepAgreement;

        private StudentRegistrationTutorialScript RegistrationContext => Context as StudentRegistrationTutorialScript;
        
        public AgreementStage(TutorialController controller, TutorialScript context, StudentRegistrationProcessController manager) 
            : base(controller, context)
        {
            _manager = manager;
            _stepAgreement = _manager._stepAgreementView;
        }

        public override async UniTask Play()
        {
            Controller.AudioSource.PlayOneShot(Controller.Config.TutorialStartedSound);
            _stepAgreement.gameObject.SetActive(true);
            // Set before Initialize, so the flag is already in place when the view is initialised
            // with the manager.
            _stepAgreement.SkipParentalGate = true;
            _stepAgreement.Initialize(_manager);
            
            // Not awaited, so step 0 goes on while the parental gate below is shown.
            Context.PlayStep(Controller.Config.Steps[0]);
            RegistrationContext.SetBackButtonVisible(false);
            await _manager.ShowParentalGate(true);
            RegistrationContext.SetBackButtonVisible(true);
            // Disposed once the gate has been passed and the back button restored, before step 1
            // is played.
            Context.StepPlayer.ActiveCharacter.Dispose();


            await RegistrationContext.PlayStep(Controller.Config.Steps[1]);
            Context.ActivateRepeating(Controller.Config.Steps[1]);
            await Context.WaitForAnyButtonsClick(new List<Button> { _stepAgreement.Decline, _stepAgreement.Agree });
        }
    }    
}
