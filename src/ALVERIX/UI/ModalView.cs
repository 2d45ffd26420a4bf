using System;
using MelvoRio.CantWaitToLearn.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ALVERIX.UI
{
    /// <summary>
    /// A modal with a title, a message and one button that closes it; OnHide is raised on close.
    /// </summary>
    public class ModalView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _title;
        [SerializeField] private TextMeshProUGUI _message;
        [SerializeField] private Button _button;

        public event Action OnHide;

        private void Awake()
        {
            _button.onClick.AddListener(Hide);
        }

        public void Show(ModalViewData data)
        {
            _title.text = data != null ? data.Title : "";
            _message.text = data != null ? data.Message : "";
            LabelUtils.GetOrCreateLabel(_button).text = data != null ? data.ButtonText : "";
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            OnHide?.Invoke();
        }
    }
}
