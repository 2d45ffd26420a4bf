/*
 * Final password-restore step. Initialize hides the back button and clears both password fields.
 * Next checks the new password and its repeat before storing the password in the controller's
 * RestorePasswordForm and calling Finish.
 */
using System.Linq;
using _UkraineMath.Scripts.Login.Controller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _UkraineMath.Scripts.Login.View.steps
{
    public class StepEnterNewPassword : RestorePasswordBaseStep
    {
        public TMP_InputField _passwordInput;
        public TMP_InputField _passwordRepeatInput;
        
        public override void Initialize(RestorePasswordController controller)
        {
            base.Initialize(controller);
            IsBackButtonEnabled = false;
            
            _passwordInput.text = string.Empty;
            _passwordRepeatInput.text = string.Empty;
        }

        protected override void OnNextButtonClicked()
        {
            if (NotValid())
            {
                return;
            }

            // The password is written only after both checks pass, right before Finish.
            Controller.RestorePasswordForm.Password = _passwordInput.text;
            Controller.Finish();
        }

        private bool NotValid()
        {
            // Both results are computed up front, but only the first failure is reported.
            var resultPassword =
                InputValidator.NotEmpty(_passwordInput.text, "Введіть пароль")
                              .IsWithinLength(6, 30, "Пароль закороткий, або задовгий")
                              .Result();

            // IsEqualsTo compares the repeat text against the password text, independent of the
            // length rule above.
            var resultRepeatPassword =
                InputValidator.IsEqualsTo(_passwordRepeatInput.text, _passwordInput.text, "Паролі не співпадають")
                              .Result();

            // A failing password returns before the repeat field is touched. With a 3-character
            // password and a mismatched repeat, only the password hint appears, and the repeat
            // field keeps its previous state.
            if (!resultPassword.IsValid)
            {
                _passwordInput.GetComponent<Outline>().effectColor = ValidationSettings.INVALID_OUTLINE_COLOR;
                var validationHint = _passwordInput.transform.Find("Hint").GetComponentInChildren<ValidationHint>();
                validationHint.SetHeaderText(resultPassword.ErrorMessages.First());
                validationHint.Show();

                return true;
            }
            else
            {
                _passwordInput.transform.Find("Hint").GetComponentInChildren<ValidationHint>().Hide();
                _passwordInput.GetComponent<Outline>().effectColor = ValidationSettings.VALID_OUTLINE_COLOR;
            }


            if (!resultRepeatPassword.IsValid)
            {
                _passwordRepeatInput.GetComponent<Outline>().effectColor = ValidationSettings.INVALID_OUTLINE_COLOR;
                var validationHint = _passwordRepeatInput.transform.Find("Hint").GetComponentInChildren<ValidationHint>();
                validationHint.SetHeaderText(resultRepeatPassword.ErrorMessages.First());
                validationHint.Show();
                return true;
            }
            else
            {
                _passwordRepeatInput.transform.Find("Hint").GetComponentInChildren<ValidationHint>().Hide();
                _passwordRepeatInput.GetComponent<Outline>().effectColor = ValidationSettings.VALID_OUTLINE_COLOR;
            }

            return false;
        }

    }
}
