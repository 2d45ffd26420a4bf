/*
 * Progress panel for a removal: Show resets the bar to empty, SetProgress sets its fill from a 0
 * to 1 value, and Hide closes it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MelvoRio.CantWaitToLearn.RemoveContent
{
    /// <summary>Shows the progress of a content removal.</summary>
    public class ContentRemovalProgressPanelView : MonoBehaviour
    {
        [SerializeField] private Image progressBarFill;

        private void Awake()
        {
            // The panel starts hidden until Show is called.
            Hide();
        }

        public void Show()
        {
            progressBarFill.fillAmount = 0;
            gameObject.SetActive(true);
        }

        public void SetProgress(float progress01)
        {
            progressBarFill.fillAmount = progress01;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
