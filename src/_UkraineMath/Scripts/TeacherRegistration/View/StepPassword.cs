/*
 * Password step: Next checks the password and its confirmation, then stores the password in the
 * teacher form and advances to the email step. Both checks are computed up front, but errors are
 * reported one field at a time. The password field's problem is shown first, and the mismatch hint
 * appears only once the password itself passes.
 */
using System.Linq;
using TMPro;
using UnityEngine.UI;

namespace _UkraineMath.Scripts.TeacherRegistration.View
{
    public class StepPassword : TeacherRegistrationStep
    {
        public Button Next;
        public TMP_InputField _password;
        public TMP_InputField _confirmPassword;

        private void Awake()
        {
            Next.onClick.AddListener(OnNextPressed);
        }

        private void OnNextPressed()
        {
            if (NotValid()) return;
            // Only the password is stored; the confirmation serves solely for the match check.
            Manager.TeacherForm.Password = _password.text;
            Manager.OnOptionSelected(Manager._stepEmail);
        }

        public bool NotValid()
        {
            // Requires a non-empty password that passes IsWithinLength(6, 30).
            var passValidationResult = InputValidator
                .NotEmpty(_password.text, "Введіть пароль")
                .IsWithinLength(6, 30, "Пароль закороткий, або задовгий")
                .Result();

            // Compares the confirmation text against the password text.
            var isPassMatchResult = InputValidator.IsEqualsTo(_confirmPassword.text, _password.text, "Паролі не співпадають")
                .Result();

            if (!passValidationResult.IsValid)
            {
                _password.GetComponent<Outline>().effectColor = ValidationSettings.INVALID_OUTLINE_COLOR;
                var hint = _password.transform.Find("Hint").GetComponentInChildren<ValidationHint>();
                hint.SetHeaderText(passValidationResult.ErrorMessages.First());
                hint.Show();
                // Returning here leaves the confirmation field's hint and outline as the previous
                // press left them.
                return true;
            }
            else
            {
                _password.transform.Find("Hint").GetComponentInChildren<ValidationHint>().Hide();
                _password.GetComponent<Outline>().effectColor = ValidationSettings.VALID_OUTLINE_COLOR;
            }

            if (!isPassMatchResult.IsValid)
            {
                _confirmPassword.GetComponent<Outline>().effectColor = ValidationSettings.INVALID_OUTLINE_COLOR;
                var hint = _confirmPassword.transform.Find("Hint").GetComponentInChildren<ValidationHint>();
                hint.SetHeaderText(isPassMatchResult.ErrorMessages.First());
                hint.Show();
                return true;
            }
            else
            {
                _confirmPassword.transform.Find("Hint").GetComponentInChildren<ValidationHint>().Hide();
                _confirmPassword.GetComponent<Outline>().effectColor = ValidationSettings.VALID_OUTLINE_COLOR;
            }
            
            
            return false;
        }
    }
}
