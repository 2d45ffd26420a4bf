/*
 * Base for password-restore steps. Initialize keeps the RestorePasswordController for subclasses
 * and binds the back and next buttons to virtual handlers that subclasses override.
 */
using _UkraineMath.Scripts.Login.Controller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace _UkraineMath.Scripts.Login.View.steps
{
    public class RestorePasswordBaseStep : MonoBehaviour
    {
        [SerializeField] protected Button _backButton;
        [SerializeField] private Button _nextButton;

        protected RestorePasswordController Controller { get; private set; }

        /// <summary>
        /// Shows or hides the back button by toggling its GameObject's active state.
        /// </summary>
        protected bool IsBackButtonEnabled
        {
            get => _backButton.gameObject.activeSelf;
            set => _backButton.gameObject.SetActive(value);
        }

        public virtual void Initialize(RestorePasswordController controller)
        {
            Controller = controller;

            // Clearing first means that calling Initialize again leaves one handler per button
            // rather than stacking duplicates that would each fire on a click.
            _backButton.onClick.RemoveAllListeners();
            _nextButton.onClick.RemoveAllListeners();

            if (_backButton)
            {
                _backButton.onClick.AddListener(OnBackButtonClicked);
            }

            if (_nextButton)
            {
                _nextButton.onClick.AddListener(OnNextButtonClicked);
            }
        }

        protected virtual void OnBackButtonClicked()
        {
        }

        protected virtual void OnNextButtonClicked()
        {
        }
    }
}
