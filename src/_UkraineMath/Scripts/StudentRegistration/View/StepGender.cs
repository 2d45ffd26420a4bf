/*
 * Gender step: each of the three buttons stores a localization key in the form. It then passes
 * that key to the data panel, which uses it directly as its text key, and moves on to the
 * where-play step.
 */
using _UkraineMath.Scripts.StudentRegistration.Controller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _UkraineMath.Scripts.StudentRegistration.View {
    public class StepGender : StudentRegistrationStep {
        public Button Male;
        public Button Female;
        public Button Other;

        private void Awake() {
            Male.onClick.AddListener(OnMalePressed);
            Female.onClick.AddListener(OnFemalePressed);
            Other.onClick.AddListener(OnOtherPressed);
        }

        private void OnFemalePressed() {
            SetGender("gender-girl");
        }

        private void OnMalePressed() {
            SetGender("gender-boy");
        }

        private void OnOtherPressed() {
            SetGender("gender-other");
        }

        /// <summary>
        /// The stored value is the key itself, such as gender-girl, not a display string.
        /// </summary>
        private void SetGender(string gender) {
            Manager.StudentForm.Gender = gender;
            Manager.DataPanel.UpdateGender(Manager.StudentForm.Gender);
            Manager.OnOptionSelected(Manager._stepWherePlay);
        }
    }
}
