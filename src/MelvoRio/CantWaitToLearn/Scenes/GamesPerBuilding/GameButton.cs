/*
 * Drives one exercise button: Initialize takes its id, lock and completion from a ButtonConfig,
 * SetProgress records progress and plays a punch, and Lock changes the lock, each ending in
 * ShowState, which writes the state label. A homework mark shows through IsHomework, and
 * ShowFeedback plays positive or negative feedback from a sibling component.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using TMPro;
using UnityEngine;
using MelvoRio.CantWaitToLearn.Grades;

namespace MelvoRio.CantWaitToLearn.Scenes.GamesPerBuilding
{
    /// <summary>
    /// A game of the lesson map: opens its exercise when unlocked; a locked one answers a tap with feedback only.
    /// </summary>
    public class GameButton : MonoBehaviour, IGameButton
    {
        [SerializeField] private TMP_Text stateText;
        [SerializeField] private GameObject homeworkMark;

        public string id;
        public string exerciseId;
        private bool locked;
        private bool completed;

        public string Id => id;
        public bool IsHomework
        {
            get => homeworkMark.activeSelf;
            set => homeworkMark.SetActive(value);
        }
        public float Progress { get; private set; }

        private void Awake()
        {
            // The mark starts hidden; IsHomework is what shows it.
            homeworkMark.SetActive(false);
        }

        public void Initialize(bool lessonLocked, ButtonConfig config)
        {
            id = config.ExerciseId;
            exerciseId = config.ExerciseId;
            // The button is locked if either the lesson or the button itself is locked.
            locked = lessonLocked || config.IsLocked;
            completed = config.IsCompleted;
            // A completed exercise drops its homework mark.
            if (homeworkMark.activeSelf && completed) homeworkMark.SetActive(false);
            ShowState();
        }

        public bool IsLocked() => locked;

        public async UniTask ShowFeedback()
        {
            var feedback = GetComponent<ButtonPosNegFeedback>();
            // Without the feedback component a tap does nothing.
            if (feedback == null) return;
            if (locked) feedback.NegativeFeedback();
            else await feedback.PositiveFeedback(false, 0.3f);
        }

        public void StopAnimation()
        {
            transform.DOKill();
            // Kills running tweens and resets any scale a punch may have left.
            transform.localScale = Vector3.one;
        }

        public UniTask SetProgress(float progress, int currentIndex)
        {
            Progress = progress;
            // Completion sticks once progress reaches 1; a lower progress later does not clear it.
            completed |= progress >= 1f;
            ShowState();
            return transform.DOPunchScale(Vector3.one * 0.1f, 0.3f, 3, 0.7f).ToUniTask();
        }

        public void Lock(bool isLocked)
        {
            locked = isLocked;
            ShowState();
        }

        private void ShowState()
        {
            // Locked takes precedence over completed.
            stateText.text = locked ? "locked" : completed ? "completed" : "open";
        }
    }
}
