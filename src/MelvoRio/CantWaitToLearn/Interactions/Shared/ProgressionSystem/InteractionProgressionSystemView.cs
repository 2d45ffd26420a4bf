/*
 * Shows answer progress as "correct/total" on a TextMeshPro label: Init stores the total and shows
 * zero, UpdateAnswers rewrites the count, and Hide deactivates the object.
 */
using TMPro;
using UnityEngine;

namespace MelvoRio.CantWaitToLearn.Interactions.Shared.ProgressionSystem
{
    /// <summary>
    /// This class will be responsible for the Progress System UI.
    /// </summary>
    public class InteractionProgressionSystemView : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text text;

        private int totalCorrectAnswers;

        public void Init(int totalCorrectAnswers)
        {
            this.totalCorrectAnswers = totalCorrectAnswers;
            text.text = string.Format("0/{0}", totalCorrectAnswers);
        }

        public void UpdateAnswers(int correctAnswers)
        {
            // Uses the total saved by Init; without Init it stays 0, so 3 correct shows "3/0".
            text.text = string.Format("{0}/{1}", correctAnswers, totalCorrectAnswers);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
