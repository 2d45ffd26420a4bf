/*
 * First password-restore step. Next copies the typed email into the controller's
 * RestorePasswordForm, checks it locally and then awaits the controller's SendToken. Only when
 * both pass does it move the controller to its token step. Back cancels the restore.
 */
using System.Linq;
using TMPro;
using System.Threading.Tasks;
using _UkraineMath.Scripts.Login.Controller;
using UnityEngine;
using UnityEngine.UI;

namespace _UkraineMath.Scripts.Login.View.steps
{
    public class StepEnterEmail : RestorePasswordBaseStep
    {
        public TMP_InputField _emailInput;

        public override void Initialize(RestorePasswordController controller)
        {
            base.Initialize(controller);
            IsBackButtonEnabled = true;
            // Cleared on each Initialize, so a revisited step starts empty.
            _emailInput.text = string.Empty;
        }

        protected override async void OnNextButtonClicked()
        {
            // Written before validation, so the form holds the typed text even when the checks
            // below fail.
            Controller.RestorePasswordForm.Email = _emailInput.text;
            if (await NotValid())
            {
                return;
            }

            Controller.OnOptionSelected(Controller._StepEnterToken);
        }

        protected override void OnBackButtonClicked()
        {
            Controller.CancelPasswordRestore();
        }

        /// <summary>
        /// Returns true when the step must stay. Local checks run first, so SendToken is only
        /// attempted for a non-empty, well-formed address. A false answer from SendToken reuses the
        /// same Hint and outline to show a not-found message. Each passing stage hides the hint and
        /// restores the valid outline colour.
        /// </summary>
        private async Task<bool> NotValid()
        {
            var result = InputValidator.NotEmpty(_emailInput.text, "Введіть ваш Email")
                                       .IsEmail("Некоректний Email")
                                       .Result();

            if (!result.IsValid)
            {
                // display invalid message that email address is invalid
                _emailInput.GetComponent<Outline>().effectColor = ValidationSettings.INVALID_OUTLINE_COLOR;
                var validationHint = _emailInput.transform.Find("Hint").GetComponentInChildren<ValidationHint>();
                validationHint.SetHeaderText(result.ErrorMessages.First());
                validationHint.Show();
                return true;
            }
            else
            {
                _emailInput.transform.Find("Hint").GetComponentInChildren<ValidationHint>().Hide();

                _emailInput.GetComponent<Outline>().effectColor = ValidationSettings.VALID_OUTLINE_COLOR;
            }

            if (!await Controller.SendToken())
            {
                // display invalid message that account with that email is not found
                _emailInput.GetComponent<Outline>().effectColor = ValidationSettings.INVALID_OUTLINE_COLOR;
                var validationHint = _emailInput.transform.Find("Hint").GetComponentInChildren<ValidationHint>();
                validationHint.SetHeaderText("Користувача з таким Email не знайдено");
                validationHint.Show();
                return true;
            }
            else
            {
                _emailInput.transform.Find("Hint").GetComponentInChildren<ValidationHint>().Hide();

                _emailInput.GetComponent<Outline>().effectColor = ValidationSettings.VALID_OUTLINE_COLOR;
            }

            return false;
        }
    }
}
