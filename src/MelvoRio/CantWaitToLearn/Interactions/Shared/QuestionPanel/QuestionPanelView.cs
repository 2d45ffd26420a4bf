/*
 * Shows the question text and can pop the panel in with a scale tween.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace MelvoRio.CantWaitToLearn.Interactions.Shared.QuestionPanel
{
    /// <summary>
    /// The panel that shows an interaction's question.
    /// </summary>
    public class QuestionPanelView : MonoBehaviour
    {
        [SerializeField] private TMP_Text questionText;

        public void SetQuestion(string question)
        {
            questionText.text = question;
        }

        public void PlayShowAnimation(bool enlarge)
        {
            // Stops earlier tweens first. With enlarge false, no new tween runs; otherwise the
            // scale grows from 0.5 to 1 with an overshoot.
            transform.DOKill();
            if (enlarge) transform.DOScale(1f, 0.4f).From(0.5f, true, false).SetEase(Ease.OutBack);
        }
    }
}
