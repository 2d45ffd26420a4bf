/*
 * Handles the age step of teacher registration. When Next is clicked, the text is run through
 * InputValidator's empty, lower-bound (1) and upper-bound (100) checks. Only if those pass is it
 * parsed into the shared teacher form, echoed on the data panel, and the manager moved to the
 * gender step.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _UkraineMath.Scripts.TeacherRegistration.View
{
    public class StepAge : TeacherRegistrationStep
    {
        public Button Next;
        public TMP_InputField _ageInput;

        private void Awake()
        {
            Next.onClick.AddListener(OnNextPressed);
        }

        private void OnNextPressed()
        {
            if (NotValid()) return;
            
            // int.Parse throws FormatException on text that is not a whole number, so it runs only
            // after NotValid has returned false.
            Manager.TeacherForm.Age = int.Parse(_ageInput.text);
            Manager.DataPanel.UpdateAge(Manager.TeacherForm.Age.ToString());
            Manager.OnOptionSelected(Manager._stepGender);
        }

        /// <summary>
        /// Returns true when the input fails. It also updates the field's outline colour and its
        /// child "Hint" element to match.
        /// </summary>
        public bool NotValid()
        {
            var validationResult = InputValidator
                .NotEmpty(_ageInput.text, "Заповніть ваш вік")
                .IsNotLessThan(1, "Не дійсне значення")
                .IsNotMoreThan(100, "Не дійсне значення")
                .Result();
            if (!validationResult.IsValid)
            {
                _ageInput.GetComponent<Outline>().effectColor = ValidationSettings.INVALID_OUTLINE_COLOR;
                var hint = _ageInput.transform.Find("Hint").GetComponentInChildren<ValidationHint>();
                // Only the first error message is shown, even when several checks fail.
                hint.SetHeaderText(validationResult.ErrorMessages.First());
                hint.Show();
                return true;
            }

            _ageInput.transform.Find("Hint").GetComponentInChildren<ValidationHint>().Hide();
            _ageInput.GetComponent<Outline>().effectColor = ValidationSettings.VALID_OUTLINE_COLOR;
            return false;
        }
    }
}
