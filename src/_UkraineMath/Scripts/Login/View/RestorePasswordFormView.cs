/*
 * Handles a form whose Next button validates only the email. It tints the field's Image red or
 * white and shows or hides the LoginController's error panel with every validation message. When
 * the email passes, it builds a LoginFormModel from the email and password fields and calls the
 * controller's Login without awaiting it. The second button asks the controller for the
 * password-reset scene. Initialize must run before any click, since both handlers use the stored
 * controller.
 */
using _UkraineMath.Scripts.Login.Controller;
using _UkraineMath.Scripts.Login.Model;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _UkraineMath.Scripts.Login.View
{
    public class RestorePasswordFormView : MonoBehaviour
    {
        [SerializeField] private TMP_InputField _emailInput;
        [SerializeField] private TMP_InputField _tokenInput;
        [SerializeField] private TMP_InputField _passwordInput;
        [SerializeField] private TMP_InputField _passwordRepeatInput;
        [SerializeField] private Button NextBtn;
        [SerializeField] private Button ResetPwdBtn;
        private LoginController _controller;

        public void Initialize(LoginController controller)
        {
            _controller = controller;

            NextBtn.onClick.AddListener(OnNextBtnPressed);
            ResetPwdBtn.onClick.AddListener(OnResetPwdPressed);
        }

        private void OnResetPwdPressed()
        {
            _controller.MoveToPasswordResetScene();
        }

        private void OnNextBtnPressed()
        {
            if (NotValid())
            {
                return;
            }

            LoginFormModel form = new LoginFormModel();

            form.Email = _emailInput.text;
            form.Password = _passwordInput.text;
            // The call is not awaited, so this handler returns before Login finishes and nothing
            // here reacts to its outcome.
            _controller.Login(form);
        }

        private bool NotValid()
        {
            var result = InputValidator.NotEmpty(_emailInput.text, "Please fill your email")
                                       .IsEmail("Incorrect email")
                                       .Result();

            if (!result.IsValid)
            {
                _emailInput.GetComponent<Image>().color = Color.red;
                _controller.ShowErrorPanel(result.ErrorMessages);
                return true;
            }
            else
            {
                _emailInput.GetComponent<Image>().color = Color.white;
                _controller.HideErrorPanel();
            }


            return false;
        }
    }
}
