/*
 * Enabling the view asks a question; the first answer toggle switched on is checked and reported
 * through AnswerChosen, and later choices are ignored until NewQuestion runs again. The listeners
 * are added on the first read of Answers, which OnEnable reaches through NewQuestion. After
 * ChangeBackButtonToTurnOffView the back button only deactivates the view and no longer raises
 * BackClicked.
 */
using System;
using System.Linq;
using MelvoRio.CantWaitToLearn.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MelvoRio.CantWaitToLearn.Onboarding
{
    /// <summary>
    /// The parental gate: a multiplication question that a grown-up answers by choosing one of
    /// three answers. A new question is asked each time the view opens and after a wrong answer.
    /// The scene holds it inactive until the gate is needed.
    /// </summary>
    public class CaregiverLockView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _title;
        [SerializeField] private TextMeshProUGUI _question;
        [SerializeField] private TextMeshProUGUI _feedback;
        [SerializeField] private Toggle _answer1;
        [SerializeField] private Toggle _answer2;
        [SerializeField] private Toggle _answer3;
        [SerializeField] private Button _backButton;

        private readonly System.Random random = new System.Random();
        private Toggle[] answers;
        private int[] values = new int[3];
        private int correctAnswer;
        private bool backTurnsOffView;
        private bool answered;

        /// <summary>
        /// Raised with whether the chosen answer was right.
        /// </summary>
        public event Action<bool> AnswerChosen;
        public event Action BackClicked;

        /// <summary>
        /// Builds the array on the first read and adds the toggle and back-button listeners then,
        /// so they are added only once. Each listener captures its own index and reports only when
        /// its toggle turns on.
        /// </summary>
        private Toggle[] Answers
        {
            get
            {
                if (answers != null) return answers;
                answers = new[] { _answer1, _answer2, _answer3 };
                for (var i = 0; i < answers.Length; i++)
                {
                    var index = i;
                    answers[i].onValueChanged.AddListener(isOn => { if (isOn) OnAnswerToggled(index); });
                }
                _backButton.onClick.AddListener(OnBackButtonClicked);
                return answers;
            }
        }

        private void OnEnable()
        {
            _title.text = "Для дорослих";
            NewQuestion();
        }

        /// <summary>
        /// From now on the back button only closes the view instead of reporting back.
        /// </summary>
        public void ChangeBackButtonToTurnOffView()
        {
            backTurnsOffView = true;
        }

        public void SetBackButtonVisible(bool visible)
        {
            _backButton.gameObject.SetActive(visible);
        }

        public void ResetToggles()
        {
            foreach (var toggle in Answers) toggle.SetIsOnWithoutNotify(false);
        }

        public void ShowFeedback(string text)
        {
            _feedback.text = text;
        }

        public void NewQuestion()
        {
            // Next's upper bound is exclusive, so each factor is 3 to 9 and the product is 9 to
            // 81.
            var a = random.Next(3, 10);
            var b = random.Next(3, 10);
            correctAnswer = a * b;
            // The four wrong candidates differ from each other and from the product: for 4 × 7 =
            // 28 they are 32, 21, 38 and 27, and two of them are picked at random.
            var wrong = new[] { correctAnswer + a, correctAnswer - b, correctAnswer + 10, correctAnswer - 1 }
                .Where(v => v > 0).OrderBy(_ => random.Next()).Take(2);
            // The right value is shuffled in with the two wrong ones, giving one value per toggle
            // in the order of Answers.
            values = wrong.Append(correctAnswer).OrderBy(_ => random.Next()).ToArray();
            _question.text = $"Скільки буде {a} × {b}?";
            // Clearing without notify keeps the previous choice from firing OnAnswerToggled.
            ResetToggles();
            for (var i = 0; i < Answers.Length; i++)
            {
                LabelUtils.GetOrCreateLabel(Answers[i]).text = values[i].ToString();
                Answers[i].interactable = true;
            }
            answered = false;
        }

        private void OnAnswerToggled(int index)
        {
            if (answered) return;
            // The answered flag and the non-interactable toggles stay set until the next
            // NewQuestion, so only one choice is reported per question.
            answered = true;
            foreach (var toggle in Answers) toggle.interactable = false;
            AnswerChosen?.Invoke(values[index] == correctAnswer);
        }

        private void OnBackButtonClicked()
        {
            if (backTurnsOffView)
            {
                gameObject.SetActive(false);
                return;
            }
            BackClicked?.Invoke();
        }
    }
}
