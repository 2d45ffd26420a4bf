/*
 * Age step: on Next it validates the age field, stores the parsed number in the shared form,
 * mirrors it in the data panel and moves to the gender step. Validation both decides and paints
 * the result, so the field's outline and its Hint child always reflect the latest check.
 */
using System.Linq;
using _UkraineMath.Scripts.StudentRegistration.Controller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _UkraineMath.Scripts.StudentRegistration.View {
    public class StepAge : StudentRegistrationStep {
        public Button Next;
        public TMP_InputField _ageInput;


        private void OnNextPressed() {
            if (NotValid())
                return;

            // Parsing happens only after NotValid returns false, so an empty field never reaches
            // int.Parse.
            Manager.StudentForm.Age = int.Parse(_ageInput.text);
            Manager.DataPanel.UpdateAge(Manager.StudentForm.Age.ToString());
            Manager.OnOptionSelected(Manager._stepGender);
        }

        public bool NotValid() {
            // Checks that the field is not empty, then checks it against the 1 and 100 bounds.
            var result = InputValidator.NotEmpty(_ageInput.text, "Заповніть ваш вік")
                                       .IsNotLessThan(1, "Не дійсне значення")
                                       .IsNotMoreThan(100, "Не дійсне значення").Result();

            if (!result.IsValid) {
                _ageInput.GetComponent<Outline>().effectColor = ValidationSettings.INVALID_OUTLINE_COLOR;
                var outputHint = _ageInput.transform.Find("Hint").GetComponentInChildren<ValidationHint>();
                // Only the first collected message is shown in the hint header.
                outputHint.SetHeaderText(result.ErrorMessages.First());
                outputHint.Show();
                return true;
            } else {
                _ageInput.transform.Find("Hint").GetComponentInChildren<ValidationHint>().Hide();
                _ageInput.GetComponent<Outline>().effectColor = ValidationSettings.VALID_OUTLINE_COLOR;
            }

            return false;
        }

        private void Awake() {
            Next.onClick.AddListener(OnNextPressed);
        }
    }
}
