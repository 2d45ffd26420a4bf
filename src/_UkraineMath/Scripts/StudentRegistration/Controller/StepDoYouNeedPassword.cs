/*
 * A yes/no registration step: Agree sets HasAgreed and moves to the password step, Decline moves
 * straight to the email step, and each Initialize call clears the flag.
 */
using _UkraineMath.Scripts.StudentRegistration.View;
using UnityEngine;
using UnityEngine.UI;

namespace _UkraineMath.Scripts.StudentRegistration.Controller
{
    public class StepDoYouNeedPassword : StudentRegistrationStep
    {
        public Button Agree;
        public Button Decline;
        public bool HasAgreed { get; private set; }

        public override void Initialize(Registration.Controller.RegistrationProcessController manager)
        {
            // Cleared before base setup so a repeated Initialize does not keep an earlier yes.
            HasAgreed = false;
            base.Initialize(manager);
        }

        private void Awake()
        {
            Agree.onClick.AddListener(OnAgreeClicked);
            Decline.onClick.AddListener(OnDisagreeClicked);
        }

        /// <summary>
        /// Declining leaves HasAgreed as it is and skips the password step.
        /// </summary>
        private void OnDisagreeClicked() => Manager.OnOptionSelected(Manager._stepEmail);
        private void OnAgreeClicked()
        {
            HasAgreed = true;
            Manager.OnOptionSelected(Manager._stepPassword);
        }
    }
}
