/*
 * Agreement step that asks the manager for the parental gate each time it is initialized, unless a
 * caller set SkipParentalGate beforehand. Agree and Decline both record the choice in the form and
 * advance to the name step.
 */
using _UkraineMath.Scripts.Registration.Controller;
using UnityEngine.UI;

namespace _UkraineMath.Scripts.StudentRegistration.View {
    public class StepAgreement : StudentRegistrationStep {
        public Button Agree;
        public Button Decline;
        public bool SkipParentalGate { get; set; }

        private bool _agreement = false;


        public override void Initialize(RegistrationProcessController manager) {
            base.Initialize(manager);

            if (SkipParentalGate) {
                // The skip is one-shot: clearing it here means the next Initialize shows the gate
                // again.
                SkipParentalGate = false;
                return;
            }
            
            Manager.ShowParentalGate(true);
        }

        private void OnAgreePressed() {
            _agreement = true;
            Manager.StudentForm.Agreement = _agreement;
            Manager.OnOptionSelected(Manager._stepName);
        }

        private void OnDeclinePressed() {
            _agreement = false;
            Manager.StudentForm.Agreement = _agreement;
            Manager.OnOptionSelected(Manager._stepName);
        }

        private void Awake() {
            Agree.onClick.AddListener(OnAgreePressed);
            Decline.onClick.AddListener(OnDeclinePressed);
        }
    }
}
