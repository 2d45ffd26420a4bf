/*
 * Base for full screens. Show and Hide switch the object on or off and return already-completed
 * tasks, so overrides can do asynchronous work while callers still await the same way. The
 * optional back button routes to OnBackClicked.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace ALVERIX.UI
{
    /// <summary>
    /// A whole screen with a back button; subclasses decide what back does.
    /// </summary>
    public abstract class Screen : MonoBehaviour
    {
        [SerializeField] private Button _backButton;

        protected virtual void Awake()
        {
            // The back button is optional; without one, OnBackClicked is never called from here.
            if (_backButton != null)
            {
                _backButton.onClick.AddListener(OnBackClicked);
            }
        }

        public virtual UniTask Show()
        {
            gameObject.SetActive(true);
            return UniTask.CompletedTask;
        }

        public virtual UniTask Hide()
        {
            gameObject.SetActive(false);
            return UniTask.CompletedTask;
        }

        /// <summary>
        /// Does nothing by default, so a screen without an override ignores back.
        /// </summary>
        protected virtual void OnBackClicked()
        {
        }
    }
}
