/*
 * Password step: Next checks the password and its confirmation, stores the password in the form
 * and moves to the email step. Both checks run up front, but the fields are painted in order. The
 * confirmation's hint is therefore updated only once the password itself passes.
 */
using System.Linq;
using _UkraineMath.Scripts.StudentRegistration.Controller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _UkraineMath.Scripts.StudentRegistration.View {
    public class StepPassword : StudentRegistrationStep {
        public Button Next;
        public TMP_InputField _password;
        public TMP_InputField _confirmPassword;

        private void Awake() {
            Next.onClick.AddListener(OnNextPressed);
        }

        private void OnNextPressed() {
            if (NotValid()) {
                return;
            }

            Manager.StudentForm.Password = _password.text;
            Manager.OnOptionSelected(Manager._stepEmail);
        }

        public bool NotValid() {
            var firstPass = InputValidator.NotEmpty(_password.text, "Відсутність обов'язкового поля")
                                          .IsWithinLength(6, 30, "Недопустима довжина").Result();

            // Compares the confirmation text against the password text; a mismatch yields its own
            // message.
            var secondPass = InputValidator.IsEqualsTo<string>(_confirmPassword.text, _password.text, "Паролі не сходяться").Result();

            if (!firstPass.IsValid) {
                _password.GetComponent<Outline>().effectColor = ValidationSettings.INVALID_OUTLINE_COLOR;
                var outputHint1 = _password.transform.Find("Hint").GetComponentInChildren<ValidationHint>();
                outputHint1.SetHeaderText(firstPass.ErrorMessages.First());
                outputHint1.Show();
                // Returning here skips the confirmation block, so any earlier confirmation hint
                // stays as it was.
                return true;
            } else {
                _password.transform.Find("Hint").GetComponentInChildren<ValidationHint>().Hide();
                _password.GetComponent<Outline>().effectColor = ValidationSettings.VALID_OUTLINE_COLOR;
            }

            if (!secondPass.IsValid) {
                _confirmPassword.GetComponent<Outline>().effectColor = ValidationSettings.INVALID_OUTLINE_COLOR;
                var outputHint2 = _confirmPassword.transform.Find("Hint").GetComponentInChildren<ValidationHint>();
                outputHint2.SetHeaderText(secondPass.ErrorMessages.First());
                outputHint2.Show();
                return true;
            } else {
                _confirmPassword.transform.Find("Hint").GetComponentInChildren<ValidationHint>().Hide();
                _confirmPassword.GetComponent<Outline>().effectColor = ValidationSettings.VALID_OUTLINE_COLOR;
            }

            // Reached only when both fields pass, with both hints hidden and both outlines set to
            // valid.
            return false;
        }
    }
}
