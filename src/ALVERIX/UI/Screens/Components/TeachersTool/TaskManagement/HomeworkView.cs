/*
 * Shows one homework row: its name, sent and expired badges, a toggle used for selection in delete
 * mode, and an expandable panel holding its lesson. InitAsync fills the row from a TaskDTO and its
 * lesson, and creates one lesson item view and one lesson name label. Toggle changes are forwarded
 * through HomeworkSelected with the row's TaskDTO. Listeners are added in Awake and removed in
 * OnDestroy.
 */
using System;
using Coffee.UIExtensions;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.Exercise;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.Scenes.GamesPerBuilding;
using MelvoRio.CantWaitToLearn.TeachersTool.Model;

namespace ALVERIX.UI.Screens.Components.TeachersTool.TaskManagement
{
    public class HomeworkView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _name;
        [SerializeField] private Toggle _taskSelectedToggle;
        [SerializeField] private Button _expandTaskButton;
        [SerializeField] private Image _imgExpandTaskIcon;
        [SerializeField] private GameObject _taskSentPanel;
        [SerializeField] private GameObject _taskExpiredPanel;

        [SerializeField] private TaskLessonName _lessonsNamePrefab;
        [SerializeField] private RectTransform _lessonsNameContainer;

        [SerializeField] private TaskLessonItemView _taskLessonItemPrefab;
        [SerializeField] private RectTransform _lessonsContainer;

        private GamesPerBuildingImageProvider _gamesPerBuildingImageProvider;
        private Func<ButtonConfig, UniTask> _launchExerciseAction;

        public event Action<bool, TaskDTO> HomeworkSelected;
        public Toggle Toggle => _taskSelectedToggle;
        public TaskDTO Homework { get; private set; }
        public bool IsSent { get => _taskSentPanel.activeSelf; set => _taskSentPanel.SetActive(value); }
        /// <summary>
        /// Expanded state is the lesson container's active flag; the setter also turns the arrow
        /// icon 180 degrees and rebuilds the parent layout at once so the rows around it move
        /// without waiting a frame.
        /// </summary>
        public bool IsExpanded
        {
            get => _lessonsContainer.gameObject.activeSelf;
            set 
            {
                _lessonsContainer.gameObject.SetActive(value);
                _imgExpandTaskIcon.transform.rotation = Quaternion.Euler(0f, 0f, value ? 180 : 0);
                
                LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent as RectTransform);
            }
        }
        public bool IsExpired { get => _taskExpiredPanel.activeSelf; set => _taskExpiredPanel.SetActive(value); }
        public Toggle HomeworkSelectedToggle => _taskSelectedToggle;

        public async UniTask InitAsync(
            TaskDTO homework,
            Lesson lesson,
            GamesPerBuildingImageProvider gamesPerBuildingImageProvider,
            Func<ButtonConfig, UniTask> launchExerciseAction,
            ToggleGroup toggleGroup)
        {
            Homework = homework;

            _gamesPerBuildingImageProvider = gamesPerBuildingImageProvider;
            _name.text = homework.name;
            // An expired homework shows only the expired badge, even when it was sent.
            IsSent = homework.isSent && !HomeworkUtils.IsExpired(homework);
            IsExpired = HomeworkUtils.IsExpired(homework);
            _taskSelectedToggle.group = toggleGroup;

            _launchExerciseAction = launchExerciseAction;

            // With no lesson the row keeps its name and badges but gets no lesson content.
            if (lesson == null)
            {
                Debug.LogError("Lesson is null.");
                return;
            }

            await CreateLessonItems(lesson);
        }

        /// <summary>
        /// Collapses the row and locks expanding while rows are being chosen for deletion.
        /// </summary>
        public void EnableDeleteMode()
        {
            IsExpanded = false;
            _expandTaskButton.interactable = false;
        }

        public void DisableDeleteMode()
        {
            // Turning the toggle off raises HomeworkSelected with false through the listener, but
            // only if it was on.
            _taskSelectedToggle.isOn = false;
            _expandTaskButton.interactable = true;
        }

        private async UniTask CreateLessonItems(Lesson lesson)
        {
            // The item view is awaited before the name label is added, so the label appears only
            // after the exercises have loaded.
            var lessonItem = Instantiate(_taskLessonItemPrefab, _lessonsContainer);
            await lessonItem.InitAsync(
                lesson,
                _gamesPerBuildingImageProvider,
                _launchExerciseAction);

            var lessonName = Instantiate(_lessonsNamePrefab, _lessonsNameContainer);
            lessonName.SetLocalizedKey(lesson.DescriptionLocalizationKey);
        }

        private void Awake()
        {
            _expandTaskButton.onClick.AddListener(OnExpandHomeworkButtonPressed);
            _taskSelectedToggle.onValueChanged.AddListener(OnHomeworkSelectedValueChanged);
        }

        private void OnDestroy()
        {
            _expandTaskButton.onClick.RemoveListener(OnExpandHomeworkButtonPressed);
            _taskSelectedToggle.onValueChanged.RemoveListener(OnHomeworkSelectedValueChanged);
        }

        private void OnExpandHomeworkButtonPressed()
        {
            IsExpanded = !IsExpanded;
        }

        private void OnHomeworkSelectedValueChanged(bool isOn)
        {
            HomeworkSelected?.Invoke(isOn, Homework);
        }
    }
}
