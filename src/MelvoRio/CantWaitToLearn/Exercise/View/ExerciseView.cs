/*
 * Holds the exercise screen's serialized buttons and containers and exposes them through read-only
 * properties. It also lets callers hide the back button.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace MelvoRio.CantWaitToLearn.Exercise.View
{
    public class ExerciseView : MonoBehaviour
    {
        [SerializeField] Button backButton;
        [SerializeField] RectTransform progressBarSystem;
        [SerializeField] RectTransform rewardsCollection;
        [SerializeField] Button assessmentPracticeButton;
        [SerializeField] Button assessmentButton;
        [SerializeField] Button videoPracticeMode;

        public Button BackButton => backButton;
        public RectTransform ProgressBarSystem => progressBarSystem;
        public RectTransform RewardsCollection => rewardsCollection;
        public Button AssessmentPracticeButton => assessmentPracticeButton;
        public Button AssessmentButton => assessmentButton;
        public Button PracticeModeVideo => videoPracticeMode;

        [SerializeField] private TMPro.TMP_Text labelInteractionId;
        
        public void ToggleBackButton(bool isEnabled)
        {
            // Hides the whole button object, not just its interactivity.
            backButton.gameObject.SetActive(isEnabled);
        }

        public void SetInteractionId(string interactionId)
        {
        }
        
        void OnDestroy()
        {
            // DOTween.KillAll stops every active tween, not only this view's, when the screen is
            // destroyed.
            DOTween.KillAll();
        }
    }
}
