/*
 * Handles the password-restore step where the user enters a token. The token is stored in the
 * controller's shared form, checked first for being empty and then by the controller, and each
 * result is shown on the input's outline and hint. Next moves to the new-password step only when
 * both checks pass, and Back returns to the email step.
 */
using System.Linq;
using System.Threading.Tasks;
using _UkraineMath.Scripts.Login.Controller;
using TMPro;
using UnityEngine.UI;

namespace _UkraineMath.Scripts.Login.View.steps
{
    public class StepEnterToken : RestorePasswordBaseStep
    {
        public TMP_InputField _tokenInput;

        public override void Initialize(RestorePasswordController controller)
        {
            base.Initialize(controller);
            IsBackButtonEnabled = true;
            _tokenInput.text = string.Empty;
        }

        /// <summary>
        /// The token is written to the shared form before validation, so it is already set when
        /// Controller.ValidateToken is awaited.
        /// </summary>
        protected override async void OnNextButtonClicked()
        {
            Controller.RestorePasswordForm.Token = _tokenInput.text;
            var notValid = await NotValid();
            if (notValid) return;

            Controller.OnOptionSelected(Controller._StepEnterNewPassword);
        }

        protected override void OnBackButtonClicked()
        {
            Controller.OnOptionSelected(Controller._StepEnterEmail);
        }

        /// <summary>
        /// Returns true when the token is invalid. An empty field stops at the local check without
        /// calling the controller. Each stage that passes hides the hint under the child named Hint
        /// and restores the valid outline color.
        /// </summary>
        private async Task<bool> NotValid()
        {
            var emailFieldValidators = InputValidator.NotEmpty(_tokenInput.text, "Введіть токен");

            var validationResult = emailFieldValidators.Result();

            if (!validationResult.IsValid)
            {
                _tokenInput.GetComponent<Outline>().effectColor = ValidationSettings.INVALID_OUTLINE_COLOR;
                var hint = _tokenInput.transform.Find("Hint").GetComponentInChildren<ValidationHint>();
                hint.SetHeaderText(validationResult.ErrorMessages.First());
                hint.Show();
                return true;
            }

            _tokenInput.transform.Find("Hint").GetComponentInChildren<ValidationHint>().Hide();
            _tokenInput.GetComponent<Outline>().effectColor = ValidationSettings.VALID_OUTLINE_COLOR;

            if (!await Controller.ValidateToken())
            {
                _tokenInput.GetComponent<Outline>().effectColor = ValidationSettings.INVALID_OUTLINE_COLOR;
                var hint = _tokenInput.transform.Find("Hint").GetComponentInChildren<ValidationHint>();
                hint.SetHeaderText("Неправильний токен");
                hint.Show();
                return true;
            }

            _tokenInput.transform.Find("Hint").GetComponentInChildren<ValidationHint>().Hide();
            _tokenInput.GetComponent<Outline>().effectColor = ValidationSettings.VALID_OUTLINE_COLOR;

            return false;
        }
    }
}
