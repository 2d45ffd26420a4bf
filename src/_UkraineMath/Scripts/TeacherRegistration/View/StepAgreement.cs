/*
 * Records whether the user agreed or declined in the shared teacher form, then moves the manager
 * to the name step either way. Each Initialize asks the manager to show the parental gate, unless
 * SkipParentalGate was set beforehand.
 */
using _UkraineMath.Scripts.Registration.Controller;
using UnityEngine;
using UnityEngine.UI;

namespace _UkraineMath.Scripts.TeacherRegistration.View
{
    public class StepAgreement : TeacherRegistrationStep
    {
        public Button Agree;
        public Button Decline;
        private bool _agreement;
        public bool SkipParentalGate { get; set; }

        public override void Initialize(RegistrationProcessController manager)
        {
            base.Initialize(manager);
            if (SkipParentalGate)
            {
                // The flag is cleared here, so it suppresses the gate for this one Initialize
                // only; the next call shows it again.
                SkipParentalGate = false;
                return;
            }
            Manager.ShowParentalGate(true);
        }

        private void Awake()
        {
            Agree.onClick.AddListener(OnAgreePressed);
            Decline.onClick.AddListener(OnDeclinePressed);
        }

        private void OnAgreePressed()
        {
            _agreement = true;
            Manager.TeacherForm.Agreement = _agreement;
            Manager.OnOptionSelected(Manager._stepName);
        }

        private void OnDeclinePressed()
        {
            // Declining does not stop registration; it only stores false in the form before moving
            // to the same name step.
            _agreement = false;
            Manager.TeacherForm.Agreement = _agreement;
            Manager.OnOptionSelected(Manager._stepName);
        }
    }
}
