/*
 * Panel for entering a new password and repeating it. The confirm button becomes clickable once
 * both fields have text. Pressing it checks the length and that the two entries match, and shows
 * the first error under the field at fault. When both checks pass, it fades to a finish message
 * and then hides the panel. Each time the panel is enabled, the fields and animation values are
 * reset. Selecting a field highlights it and dims the other.
 */
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _UkraineMath.Scripts.UserProfile.Views
{
    public class ChangePasswordPanel : MonoBehaviour
    {
        [SerializeField]
        private PasswordInput _password;
        [SerializeField]
        private PasswordInput _confirmPassword;
        [SerializeField]
        private Button _confirmButton;
        [SerializeField]
        private Button _backButton;

        [SerializeField]
        private CanvasGroup _inputsCanvasGroup;
        [SerializeField]
        private CanvasGroup _finishCanvasGroup;
        [SerializeField]
        private TMP_Text _finishText;

        /// <summary>
        /// Duration of each of the two fades: 0.4 s to hide the inputs, then 0.4 s to show the
        /// finish group.
        /// </summary>
        private float _fadeTime = 0.4f;
        /// <summary>
        /// The finish text grows from scale 1 to 1.2 over 0.1 s.
        /// </summary>
        private float _scaleFactor = 1.2f;
        private float _scaleDuration = 0.1f;
        private Sequence _sequence;

        public void Start()
        {
            // Any edit in either field checks again whether confirm can be pressed.
            _password.InputField.onValueChanged.AddListener(_ => CheckInputs());
            _confirmPassword.InputField.onValueChanged.AddListener(_ => CheckInputs());
            
            // The selected field gets the active look and the other field returns to the default
            // look.
            _password.InputField.onSelect.AddListener(_ => OnFieldSelected(_password, _confirmPassword));
            _confirmPassword.InputField.onSelect.AddListener(_ => OnFieldSelected(_confirmPassword, _password));

            _confirmButton.onClick.AddListener(OnConfirmPressed);
            _backButton.onClick.AddListener(OnBackPressed);
        }

        public void OnEnable()
        {
            AnimationValuesReset();
            
            _password.Reset();
            _confirmPassword.Reset();
            
            // Disabled because both fields were just cleared; CheckInputs enables it once both
            // have text.
            _confirmButton.interactable = false;
        }

        private void AnimationValuesReset()
        {
            // Undoes the end state of PlaySequence, so a reopened panel shows the inputs rather
            // than the finish message.
            _inputsCanvasGroup.alpha = 1;
            _finishCanvasGroup.alpha = 0;
            _finishText.transform.localScale = Vector3.one;
        }

        private void CheckInputs()
        {
            // Checks only for empty fields; length and match are checked on confirm.
            _confirmButton.interactable = !string.IsNullOrEmpty(_password.InputField.text) &&
                                          !string.IsNullOrEmpty(_confirmPassword.InputField.text);
        }

        private void OnFieldSelected(PasswordInput selected, PasswordInput other)
        {
            selected.SetActive(true);
            other.SetActive(false);
        }

        private void OnConfirmPressed()
        {
            if (NotValid())
                return;
            
            PlaySequence();
        }

        private void OnBackPressed()
        {
            gameObject.SetActive(false);
        }

        private void PlaySequence()
        {
            // Stops a sequence that is still running, so repeated presses do not stack animations.
            _sequence?.Kill();
            
            // The steps run in order: 0.4 s fade out, 0.4 s fade in, 0.1 s scale, then a 1 s wait.
            // The panel hides after about 1.9 s.
            _sequence = DOTween.Sequence()
                .Append(_inputsCanvasGroup.DOFade(0, _fadeTime))
                .Append(_finishCanvasGroup.DOFade(1, _fadeTime))
                .Append(_finishText.transform.DOScale(_scaleFactor, _scaleDuration).SetEase(Ease.OutBack))
                .AppendInterval(1)
                .OnComplete(() => { gameObject.SetActive(false); });
        }

        /// <summary>
        /// Returns true when the input is invalid. Password errors take priority: the confirm
        /// field's hint is shown or hidden only after the password passes.
        /// </summary>
        private bool NotValid()
        {
            // The password must be non-empty and between 8 and 30 characters. The messages are
            // user-facing Ukrainian text.
            var passwordResult = InputValidator
                .NotEmpty(_password.InputField.text, "Введіть пароль")
                .IsWithinLength(8, 30, "Пароль закороткий, або задовгий")
                .Result();

            var confirmResult = InputValidator
                .IsEqualsTo(_confirmPassword.InputField.text, _password.InputField.text, "Паролі не співпадають")
                .Result();

            if (!passwordResult.IsValid)
            {
                // Shows only the first error message, even when several were collected.
                _password.ValidationHint.SetHeaderText(passwordResult.ErrorMessages.First());
                _password.ValidationHint.Show();
                
                return true;
            }
            
            // Hides a hint that may remain from an earlier failed attempt.
            _password.ValidationHint.Hide();

            if (!confirmResult.IsValid)
            {
                _confirmPassword.ValidationHint.SetHeaderText(confirmResult.ErrorMessages.First());
                _confirmPassword.ValidationHint.Show();
                
                return true;
            }
            
            _confirmPassword.ValidationHint.Hide();
            
            return false;
        }
    }
}
