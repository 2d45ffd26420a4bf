/*
 * A Unity panel that starts hidden and, when shown, first selects the radio button whose mode
 * matches the given one, then activates; its buttons and radio list are exposed read-only.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

namespace MelvoRio.CantWaitToLearn.DownloadMode
{
    public class DownloadModeView : MonoBehaviour
    {
        [SerializeField] private Button cancelButton;
        [SerializeField] private Button confirmButton;
        [SerializeField] private List<DownloadModeRadioButton> radioButtons;

        public Button CancelButton => cancelButton;
        public Button ConfirmButton => confirmButton;
        public List<DownloadModeRadioButton> RadioButtons => radioButtons;

		private void Awake()
		{
            // Hiding at Awake keeps the panel invisible until Show is called.
            Hide();
		}

        public void Show(DownloadMode populatedDownloadMode)
        {
            // Selecting before activation means the panel appears with the choice already made.
            PreSelectDownloadMode(populatedDownloadMode);
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void ShowCancelButton(bool show)
        {
            cancelButton.gameObject.SetActive(show);
        }

        private void PreSelectDownloadMode(DownloadMode downloadMode)
        {
            var button = radioButtons.FirstOrDefault(b => b.DownloadMode == downloadMode);
            // With no matching mode, FirstOrDefault yields null and nothing is selected.
            if (button) {
                button.SetSelected(true, true);
            }
        }
    }
}
