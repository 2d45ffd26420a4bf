/*
 * Plays positive or negative feedback on the last button the player clicked.
 */
using UnityEngine;

namespace MelvoRio.CantWaitToLearn.Exercise.Streetwise.Interactions.BaseInteraction
{
    public class BaseInteractionView : MonoBehaviour
    {
        protected ButtonPosNegFeedback lastClickedButton;

        public virtual void ShowFeedback(bool isCorrect, bool showParticles = true)
        {
            // No feedback is shown if no button has been recorded.
            if (lastClickedButton != null)
            {
                if (isCorrect)
                {
                    // Passes 1.1f along with the particle flag.
                    lastClickedButton.PositiveFeedback(showParticles, 1.1f);
                }
                else
                {
                    lastClickedButton.NegativeFeedback();
                }
            }
        }
    }
}
