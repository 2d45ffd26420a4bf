/*
 * Drives the login form. Initialize stores a LoginController and wires the Next, reset-password
 * and Back buttons, and every handler calls through that controller, so Initialize must run before
 * any click. Next runs NotValid, which checks the email and then the password, and marks a failing
 * field through its Outline colour and a ValidationHint found under a child named Hint. When both
 * checks pass, the typed values go into a new LoginFormModel. The controller's Login is then
 * awaited while SetLoadingState swaps the label for a spinning loader and blocks Next.
 */
using System.Linq;
using _UkraineMath.Scripts.Login.Controller;
using _UkraineMath.Scripts.Login.Model;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _UkraineMath.Scripts.Login.View
{
    public class FormView : MonoBehaviour
    {
        [SerializeField] private TMP_InputField _emailInput;
        [SerializeField] private TMP_InputField _passwordInput;
        [SerializeField] private Button NextBtn;
        [SerializeField] private Button ResetPwdBtn;
        [SerializeField] private Button BackBtn;
        [SerializeField] private GameObject _label;
        [SerializeField] private RectTransform _loader;
        private LoginController _controller;
        /// <summary>
        /// Holds the endless spin started by SetLoadingState(true), so the matching false call can
        /// stop it.
        /// </summary>
        private Tween _loaderTween;


        public void Initialize(LoginController controller)
        {
            _controller = controller;

            NextBtn.onClick.AddListener(OnNextBtnPressed);

            ResetPwdBtn.onClick.AddListener(OnResetPwdPressed);
            BackBtn.onClick.AddListener(OnBackBtnPressed);
        }

        private void OnResetPwdPressed()
        {
            _controller.MoveToPasswordResetScene();
        }

        private async void OnNextBtnPressed()
        {
            if (NotValid())
            {
                return;
            }

            LoginFormModel form = new LoginFormModel();

            form.Email = _emailInput.text;
            form.Password = _passwordInput.text;
            SetLoadingState(true);
            await _controller.Login(form);
            // Unity's overloaded equality reports a destroyed component as null. If the view was
            // destroyed while Login was awaited, for example by a scene change, touching its
            // fields would throw, so the handler returns early.
            if(this == null) return;
            SetLoadingState(false);
        }

        private void OnBackBtnPressed()
        {
            _controller.LoadEntryScene();
        }

        private void SetLoadingState(bool isLoading)
        {
            // Disabling Next while loading keeps a second click from starting another Login during
            // the await.
            NextBtn.interactable = !isLoading;
            _label.SetActive(!isLoading);
            _loader.gameObject.SetActive(isLoading);
            if (isLoading)
            {
                // Turns -360° about Z once per second, looped forever by -1, with linear easing
                // for a constant speed. FastBeyond360 keeps the full turn instead of treating it
                // as no rotation.
                _loaderTween = _loader
                               .DORotate(new Vector3(0, 0, -360), 1, RotateMode.FastBeyond360)
                               .SetLoops(-1)
                               .SetEase(Ease.Linear);
            }
            else
            {
                // The null-conditional covers a false call made when no tween was ever started.
                _loaderTween?.Kill();
                _loader.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Returns true when input is invalid. The email is checked first, and a failure returns at
        /// once, so the password field's hint and outline keep their old state; for example, an
        /// empty email shows only the first email message. Each hint shows only the first error
        /// message of its result, and passing a check hides the hint and restores the valid outline
        /// colour.
        /// </summary>
        private bool NotValid()
        {
            var result = InputValidator.NotEmpty(_emailInput.text, "Введіть ваш Email")
                                       .IsEmail("Некоректний Email")
                                       .Result();

            if (!result.IsValid)
            {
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

            result = InputValidator.NotEmpty(_passwordInput.text, "Введіть пароль")
                                   .IsWithinLength(6, 30, "Пароль закороткий, або задовгий")
                                   .Result();

            if (!result.IsValid)
            {
                _passwordInput.GetComponent<Outline>().effectColor = ValidationSettings.INVALID_OUTLINE_COLOR;
                var validationHint = _passwordInput.transform.Find("Hint").GetComponentInChildren<ValidationHint>();
                validationHint.SetHeaderText(result.ErrorMessages.First());
                validationHint.Show();
                return true;
            }
            else
            {
                _passwordInput.transform.Find("Hint").GetComponentInChildren<ValidationHint>().Hide();
                _passwordInput.GetComponent<Outline>().effectColor = ValidationSettings.VALID_OUTLINE_COLOR;
            }

            return false;
        }
    }
}
