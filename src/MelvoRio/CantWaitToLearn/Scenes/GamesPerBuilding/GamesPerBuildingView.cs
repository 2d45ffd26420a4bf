/*
 * Builds and updates a building's lesson map. ShowMap creates a page per lesson and a button per
 * exercise, stored in lessonButtons by lesson and exercise position, and UpdateProgress
 * re-initializes those buttons from fresh data at the same positions. Later calls address lessons
 * by that index and exercises by id or position, and JustUnlocked pairs buttons with the current
 * Building's configs to lock, reveal and animate newly opened exercises. The view also relays the
 * back button and switches interactivity, multitouch and homework marks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.Grades;

namespace MelvoRio.CantWaitToLearn.Scenes.GamesPerBuilding
{
    /// <summary>
    /// The lesson map of a building: one page per lesson, one game button per exercise.
    /// </summary>
    public class GamesPerBuildingView : MonoBehaviour, IGamesPerBuildingView
    {
        [SerializeField] private Button backButton;
        [SerializeField] private Transform canvasTransform;
        [SerializeField] private Transform lessonsContent;
        [SerializeField] private GameButton gameButtonPrefab;
        [SerializeField] private AssessmentButton assessmentButtonPrefab;
        [SerializeField] private GameObject notification;

        /// <summary>
        /// Buttons per lesson, indexed like Building.Lessons and each lesson's Configuration.
        /// </summary>
        private readonly List<List<GameButton>> lessonButtons = new List<List<GameButton>>();
        private Building building;

        public Action OnBackButtonPressed { get; set; }
        public Button BackButton => backButton;
        public Transform CanvasTransform => canvasTransform;

        public void Initialize()
        {
            // OnBackButtonPressed is read when the button is clicked, so it can be assigned after
            // Initialize.
            backButton.onClick.AddListener(() => OnBackButtonPressed?.Invoke());
            notification.SetActive(false);
        }

        public UniTask ShowMap(Building config)
        {
            building = config;
            foreach (var lesson in config.Lessons)
            {
                var page = new GameObject(lesson.LessonId);
                page.transform.SetParent(lessonsContent, false);
                var buttons = new List<GameButton>();
                foreach (var button in lesson.Configuration)
                {
                    // Assessment lessons use the assessment prefab for all of their buttons.
                    var gameButton = Instantiate(lesson.IsAssessment ? assessmentButtonPrefab : gameButtonPrefab, page.transform);
                    gameButton.name = button.ExerciseId;
                    gameButton.Initialize(lesson.IsLocked, button);
                    buttons.Add(gameButton);
                }
                lessonButtons.Add(buttons);
            }
            return UniTask.CompletedTask;
        }

        public void UpdateProgress(Building progressData)
        {
            building = progressData;
            // Both loops stop at the shorter of data and buttons, so extra lessons or exercises on
            // either side are skipped.
            for (var i = 0; i < progressData.Lessons.Count && i < lessonButtons.Count; i++)
            for (var j = 0; j < progressData.Lessons[i].Configuration.Count && j < lessonButtons[i].Count; j++)
                lessonButtons[i][j].Initialize(progressData.Lessons[i].IsLocked, progressData.Lessons[i].Configuration[j]);
        }

        public UniTask AnimateIntro(int lesson)
        {
            // The pulse is not awaited; the 300 ms delay paces the intro instead.
            PulseFirstButton(lesson);
            return UniTask.Delay(300);
        }

        /// <summary>
        /// Pairs buttons and configs by position and stops at the shorter list; a lesson index past
        /// the map gives nothing.
        /// </summary>
        private IEnumerable<(GameButton button, ButtonConfig config)> JustUnlocked(int lesson) =>
            lesson < lessonButtons.Count ? lessonButtons[lesson].Zip(building.Lessons[lesson].Configuration, (b, c) => (b, c)).Where(p => p.c.JustUnlocked) : Enumerable.Empty<(GameButton, ButtonConfig)>();

        public void LockJustUnlockedButtons(int lesson)
        {
            // Re-locks newly opened buttons so UnlockButtonsAnimation can reveal them.
            foreach (var (button, _) in JustUnlocked(lesson)) button.Lock(true);
        }

        public async UniTask UnlockButtonsAnimation(int lesson)
        {
            // The list is taken before any flag is cleared. Each button unlocks and punches in
            // turn, and once JustUnlocked is cleared, ButtonsReadyToUnlock turns false.
            foreach (var (button, config) in JustUnlocked(lesson).ToList())
            {
                button.Lock(false);
                config.JustUnlocked = false;
                await button.transform.DOPunchScale(Vector3.one * 0.2f, 0.4f, 3, 0.7f).ToUniTask();
            }
        }

        public void PulseFirstButton(int lesson)
        {
            // Takes the first button that is not locked; nothing happens if all are locked or the
            // lesson is out of range.
            var first = lesson < lessonButtons.Count ? lessonButtons[lesson].FirstOrDefault(b => !b.IsLocked()) : null;
            if (first != null) first.transform.DOPunchScale(Vector3.one * 0.1f, 0.6f, 2, 0.5f);
        }

        public bool ButtonsReadyToUnlock(int lesson) => JustUnlocked(lesson).Any();

        /// <summary>
        /// Matches by exerciseId within one lesson page and gives null when nothing is found.
        /// </summary>
        private GameButton Find(int panel, string exerciseId) =>
            panel < lessonButtons.Count ? lessonButtons[panel].FirstOrDefault(b => b.exerciseId == exerciseId) : null;

        public UniTask SetMinigameProgress(int panel, string exerciseId, float progress, int currentIndex)
        {
            var button = Find(panel, exerciseId);
            return button != null ? button.SetProgress(progress, currentIndex) : UniTask.CompletedTask;
        }

        public Vector3 GetMinigamePosition(int panel, string exerciseId, int currentIndex = 0)
        {
            var button = Find(panel, exerciseId);
            // Gives Vector3.zero when no button matches, otherwise the button's world position.
            return button != null ? button.transform.position : Vector3.zero;
        }

        public void SetInteractivity(bool interactive)
        {
            backButton.interactable = interactive;
            // Uses the Button component on each game button.
            foreach (var button in GetAllGameButtons()) button.GetComponent<Button>().interactable = interactive;
        }

        public void SetMultitouch(bool allow)
        {
            // This is Unity's global setting, so it applies to the whole app, not only to this
            // view.
            Input.multiTouchEnabled = allow;
        }

        public void ShowNotification()
        {
            notification.SetActive(true);
        }

        public GameButton[] GetAllGameButtons() => lessonButtons.SelectMany(b => b).ToArray();

        public void HighlightIncompleteExercises(string[] completedExercises)
        {
            // Marks every button whose exercise is not in completedExercises and clears the mark
            // on the rest.
            foreach (var button in GetAllGameButtons()) button.IsHomework = !completedExercises.Contains(button.exerciseId);
        }
    }
}
