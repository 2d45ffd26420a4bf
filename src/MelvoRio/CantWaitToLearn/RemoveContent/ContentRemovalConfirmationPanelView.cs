/*
 * Confirmation panel for a removal: Show writes the size and hides the cancel button when
 * cancelling is not allowed, and the controller hooks ConfirmButton and CancelButton.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MelvoRio.CantWaitToLearn.RemoveContent
{
    /// <summary>Asks to confirm the removal of downloaded grades, showing the size freed.</summary>
    public class ContentRemovalConfirmationPanelView : MonoBehaviour
    {
        [SerializeField] private TMP_Text sizeText;
        [SerializeField] private Button confirmButton;
        [SerializeField] private Button cancelButton;

        public Button ConfirmButton => confirmButton;
        public Button CancelButton => cancelButton;

        private void Awake()
        {
            // The panel starts hidden until Show is called.
            Hide();
        }

        public void Show(long sizeMegaBytes, bool canCancel)
        {
            // The size arrives already in whole megabytes.
            sizeText.text = $"{sizeMegaBytes} MB";
            cancelButton.gameObject.SetActive(canCancel);
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
