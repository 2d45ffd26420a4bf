/*
 * Shows one answer of a page question as a button and forwards each click through ButtonClickRx,
 * which always emits true. MarkSelected and TurnButtonToText both lock the button; the first
 * always shows the correct-answer sprite, the second only for a correct answer. InitWithData must
 * run before TurnButtonToText, which reads Answer.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;
using TMPro;
using MelvoRio.CantWaitToLearn.Colors;
using static MelvoRio.CantWaitToLearn.Interactions.ReadingContent.BookData.PageQuestion;

namespace MelvoRio.CantWaitToLearn.Interactions.RMGBook
{
    [RequireComponent(typeof(Button))]
    public class AnswerButton : MonoBehaviour
    {
        [Inject] readonly RuntimeColorProvider colorProviderInject;
        [SerializeField] Button button;
        [SerializeField] TMP_Text answerText;
        [SerializeField] Image answerImage;
        [SerializeField] Sprite correctAnswerSprite;

        /// <summary>
        /// Listeners learn only that a click happened, not which button; they must keep that
        /// reference themselves.
        /// </summary>
        public ISubject<bool> ButtonClickRx = new Subject<bool>();
        public Answer Answer { get; private set; }
        public bool IsSelected { get; private set; }

        private void Awake()
        {
            // Replaces any serialized reference with the Button that RequireComponent guarantees
            // on this object.
            button = GetComponent<Button>();
        }
        private void Start()
        {
            button.OnClickAsObservable().Subscribe(_ =>
            {
                ButtonClickRx.OnNext(true);
            });
        }

        public void InitWithData(Answer answer)
        {
            Answer = answer;
            answerText.text = answer.Text;
        }
        
        public void MarkSelected()
        {
            IsSelected = true;
            button.interactable = false;
            answerText.raycastTarget = false;
            answerImage.sprite = correctAnswerSprite;
        }

        public void TurnButtonToText()
        {
            button.interactable = false;
            answerText.raycastTarget = false;
            if (Answer.IsCorrect)
            {
                answerImage.sprite = correctAnswerSprite;
            }
        }
    }
}
