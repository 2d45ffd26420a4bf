/*
 * Drives the form for creating a homework task: a name field prefilled from a numbered
 * placeholder, a date range picker, and a lesson list. Init wires the button, input, picker and
 * list events, and must run before Show, since Show reads the homework count from the manager that
 * Init stores. Every change of name, dates or lesson re-runs ValidateConfirmButton. The confirm
 * button is shown only once all four parts are set. Confirming builds a TaskDTO from the form, the
 * active class and the selected programme, raises CreateTaskConfirmed and hides the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using ALVERIX.UI.Screens.TeachersTool;
using ALVERIX.UI.Screens.TeachersTool.Pages;
// using ALVERIX.UI.Screens.TeachersTool.Popups;
using Polyglot;
using TMPro;
using UI.Dates;
using UnityEngine;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.Scenes.GamesPerBuilding;
using MelvoRio.CantWaitToLearn.TeachersTool.Model;
using MelvoRio.CantWaitToLearn.Programme.Model;
// using MelvoRio.Utils;

namespace ALVERIX.UI.Screens.Components.TeachersTool.TaskManagement
{
    public class CreateTaskView : View
    {
        [SerializeField] private LocalizedTextMeshProUGUI _headerText;
        [SerializeField] private Button _confirmButton;
        [SerializeField] private TMP_InputField _inputTaskName;
        [SerializeField] private LocalizedTextMeshProUGUI _inputTaskNamePlaceholder;
        [SerializeField] private TaskLessonList _lessonList;
        [SerializeField] private DatePicker_DateRange _dateRange;
        [SerializeField] private Button _resetDateRangeButton;
        [SerializeField] private Button _selectLessonButton;

        private HomeworkManagerView _taskManager;

        private Lesson _lesson;

        public event Action<TaskDTO> CreateTaskConfirmed;
        public event Action<Lesson> LessonSelected;

        public Button ConfirmButton => _confirmButton;
        public Button SelectLessonButton => _selectLessonButton;
        public TaskLessonList LessonList => _lessonList;

        /// <summary>
        /// The range lives on the lesson list rather than here, so the list and this form read and
        /// write the same values; null means that end is not chosen yet.
        /// </summary>
        private DateTime? StartDate
        {
            get => _lessonList.StartDate;
            set => _lessonList.StartDate = value;
        }

        private DateTime? EndDate
        {
            get => _lessonList.EndDate;
            set => _lessonList.EndDate = value;
        }

        public void Init(
            HomeworkManagerView taskManager,
            GamesPerBuildingImageProvider gamesPerBuildingImageProvider,
            Func<ButtonConfig, UniTask> launchExerciseAction)
        {
            _taskManager = taskManager;

            _lessonList.Init(gamesPerBuildingImageProvider, launchExerciseAction);

            _confirmButton.onClick.AddListener(OnConfirmClicked);

            _inputTaskName.onValueChanged.AddListener(OnInputTaskNameChanged);

            _dateRange.Config.Events.OnDaySelected.AddListener(OnDateRangeDateSet);
            _resetDateRangeButton.onClick.AddListener(ResetDateRange);

            _lessonList.LessonsSelected += OnLessonsSelected;
        }

        /// <summary>
        /// Replaces the whole list, so calling it again for another programme drops the earlier
        /// lessons.
        /// </summary>
        public void SetLessonsList(IEnumerable<Lesson> lessonsForCurrentProgram)
        {
            _lessonList.ClearAll();
            _lessonList.AddRange(lessonsForCurrentProgram);
        }

        public override UniTask Show()
        {
            // The default name is numbered one past the current homework count, so with 3
            // homeworks it is formatted with 4, then copied into the input as real text.
            _inputTaskNamePlaceholder.SetParameters(_taskManager.GetHomeworksCount() + 1);
            _inputTaskName.text = _inputTaskNamePlaceholder.Text.text;
            
            // Each opening starts with no dates chosen, which keeps the confirm button hidden
            // until a new range is picked.
            ResetDateRange();
            
            return base.Show();
        }

        public void OnDatePickerClicked()
        {
            _headerText.Key = "tt-create-task-set-date";
        }

        private void OnInputTaskNameChanged(string taskName)
        {
            _headerText.Key = "tt-create-task-choose-new-lesson";
            ValidateConfirmButton();
        }

        private void ResetDateRange()
        {
            // Clears both the stored range and the picker's own selection, so neither still holds
            // an old value.
            EndDate = StartDate = null;
            _dateRange.FromDate = default;
            _dateRange.ToDate = default;
            
            // The picker's lower bound is moved to the current time on each reset.
            _dateRange.Config.DateRange.RestrictFromDate = true;
            _dateRange.Config.DateRange.FromDate = new SerializableDate(DateTime.Now);
            _dateRange.UpdateDisplay();

            _resetDateRangeButton.gameObject.SetActive(false);

            ValidateConfirmButton();
        }

        private void OnDateRangeDateSet(DateTime date)
        {
            // Each end is copied only when the picker has it, so after only one end is set the
            // other stays null and the confirm button stays hidden.
            if (_dateRange.FromDate.HasValue)
            {
                StartDate = _dateRange.FromDate.Date;
            }
            
            if (_dateRange.ToDate.HasValue)
            {
                EndDate = _dateRange.ToDate.Date;
            }

            _headerText.Key = "tt-create-task-choose-new-lesson";
            _resetDateRangeButton.gameObject.SetActive(true);

            ValidateConfirmButton();
        }

        private void ValidateConfirmButton()
        {
            // An empty name, either missing date or no lesson hides the button instead of leaving
            // it disabled.
            var isValid =
                _inputTaskName.text != string.Empty &&
                StartDate.HasValue &&
                EndDate.HasValue &&
                _lesson != null;

            _confirmButton.gameObject.SetActive(isValid);
        }

        private void OnConfirmClicked()
        {
            // One new GUID serves as both uuid and taskId.
            var uuid = Guid.NewGuid().ToString();
            var task = new TaskDTO()
            {
                uuid = uuid,
                taskId = uuid,
                classId = _taskManager.ClassHeader.ActiveClass.ClassId,
                name = _inputTaskName.text,
                programmeId = _taskManager.SelectedProgramme.Id,
                lessonId = _lesson.LessonId,
                startDate = new DateTimeOffset(StartDate.Value.ToUniversalTime()).ToUnixTimeSeconds(),
                endDate = new DateTimeOffset(EndDate.Value.ToUniversalTime()).ToUnixTimeSeconds()
            };

            CreateTaskConfirmed?.Invoke(task);

            Hide();
        }

        /// <summary>
        /// Only the first selected lesson is kept and the grade is not used; an empty selection
        /// sets null, hides the confirm button and still raises LessonSelected with null.
        /// </summary>
        private void OnLessonsSelected(IEnumerable<Lesson> lessons, int grade)
        {
            _lesson = lessons.FirstOrDefault();
            ValidateConfirmButton();

            LessonSelected?.Invoke(_lesson);
        }
    }
}
