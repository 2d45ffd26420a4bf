/*
 * Runs a teacher-tool page that lists homework tasks for the active class and the selected
 * programme, and lets the teacher create, send and delete them while writing each change to the
 * injected data repository. A programme change clears the rows, rebuilds the lesson list from the
 * programme's non-demo grades, and then creates one row view per matching stored task, sorted by
 * name. Row toggles fill a shared selection list, which decides whether the send and
 * delete-confirmation buttons are interactable. Sending and deleting consume that list and clear
 * it. InitHomeworkManager stores the launch callback that the create view and every later row
 * receive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BetterUnityDropdown;
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.Scenes.GamesPerBuilding;
using MelvoRio.CantWaitToLearn.TeachersTool;
using MelvoRio.CantWaitToLearn.TeachersTool.Model;
using Zenject;
using UnityEngine.UI;

namespace ALVERIX.UI.Screens.TeachersTool.Pages
{
    public class HomeworkManagerView : TeachersToolPage
    {
        [SerializeField]
        private Components.TeachersTool.TaskManagement.HomeworkView _homeworkViewPrefab;
        [SerializeField]
        private Button _cancelDeleteModeButton;
        [SerializeField]
        private Button _createTaskButton;
        [SerializeField]
        private Button _createFirstTaskButton;
        [SerializeField]
        private Button _sendTaskButton;
        [SerializeField]
        private Button _enableDeleteModeButton;
        [SerializeField]
        private Button _showDeleteConfirmationButton;
        [SerializeField]
        private Button _confirmDeleteTasksButton;
        [SerializeField]
        private Components.TeachersTool.TaskManagement.CreateTaskView _createTaskView;
        [SerializeField]
        private GameObject _confirmDeleteTaskView;
        [SerializeField]
        private Transform _taskContainer;
        [SerializeField]
        private ChangeProgrammeButton _changeProgrammeButton;
        [SerializeField]
        private GameObject _emptyDataView;
        [SerializeField]
        private ToggleGroup _contentToggleGroup;
        [SerializeField]
        private List<GameObject> _uiToHideInDeleteMode;
        [Inject]
        private readonly ITeachersToolDataRepository dataRepository;
        [Inject]
        private readonly GradeDataProvider gradeDataProvider;
        [Inject]
        private readonly ProgrammeLibrary programmeLibrary;
        [Inject]
        private readonly GamesPerBuildingImageProvider gamesPerBuildingImageProvider;

        /// <summary>
        /// Rows currently on screen. Each one has OnHomeworkSelected attached while it is in this
        /// list, and the handler is detached again whenever the row is removed.
        /// </summary>
        private readonly List<Components.TeachersTool.TaskManagement.HomeworkView> _homeworkViews = 
            new List<Components.TeachersTool.TaskManagement.HomeworkView>();
        /// <summary>
        /// Tasks whose row toggles are on, in the order they were switched on. Sending uses only
        /// the first entry, while deleting uses all of them.
        /// </summary>
        private readonly List<TaskDTO> _selectedHomeworks =
            new List<TaskDTO>();
        private Func<ButtonConfig, UniTask> _launchExerciseAction;
        /// <summary>
        /// Lazy LINQ sequence over the current programme's lessons, evaluated again on each lookup.
        /// Tasks whose lesson is not in it never get a row.
        /// </summary>
        private IEnumerable<Lesson> _lessonsForCurrentProgramme;

        public Header.ClassHeader ClassHeader => Header as Header.ClassHeader;
        public Button CreateFirstHomeworkButton => _createFirstTaskButton;
        public Components.TeachersTool.TaskManagement.CreateTaskView CreateTaskView => _createTaskView;
        public List<Components.TeachersTool.TaskManagement.HomeworkView> Homeworks => _homeworkViews;
        public Button SendHomeworkButton => _sendTaskButton;
        public GameObject EmptyDataView => _emptyDataView;
        public Programme SelectedProgramme { get; private set; }
        /// <summary>
        /// One-shot flag. When it is set, the next programme load still rebuilds the lesson list
        /// but adds no rows, and then resets the flag.
        /// </summary>
        public bool SkipLoadingHomework { get; set; }

        public void InitHomeworkManager(Func<ButtonConfig, UniTask> launchExerciseAction)
        {
            _launchExerciseAction = launchExerciseAction;
            // Nothing is selected yet, so there is nothing to delete.
            _showDeleteConfirmationButton.interactable = false;
            _createTaskView.Init(this, gamesPerBuildingImageProvider, launchExerciseAction);
        }

        public override async UniTask Show()
        {
            // Listeners are attached only after the base page has shown. The create view is hidden
            // so the page opens on the list.
            await base.Show();
            SubscribeEvents();
            ClassHeader.SetClasses(dataRepository.Data.Classes);
            await _createTaskView.Hide();
        }

        public override UniTask Hide()
        {
            // Listeners come off on every Hide and go back on in Show, so repeated show and hide
            // cycles do not stack duplicate handlers.
            UnsubscribeEvents();
            return base.Hide();
        }

        public int GetHomeworksCount()
        {
            return _homeworkViews.Count;
        }

        public void RemoveAllHomeworksFromList()
        {
            // Destroy only takes effect at the end of the frame, so detaching the handler from the
            // row afterwards still works. The selection is cleared because its tasks belonged to
            // these rows.
            foreach (var homeworkRowView in _homeworkViews)
            {
                Destroy(homeworkRowView.gameObject);
                homeworkRowView.HomeworkSelected -= OnHomeworkSelected;
            }
            _homeworkViews.Clear();
            _selectedHomeworks.Clear();
        }

        protected override void SubscribeEvents()
        {
            base.SubscribeEvents();
            _enableDeleteModeButton.onClick.AddListener(EnableHomeworkDeleteMode);
            _cancelDeleteModeButton.onClick.AddListener(DisableHomeworkDeleteMode);
            _createTaskButton.onClick.AddListener(OnAddHomeworkClicked);
            _createFirstTaskButton.onClick.AddListener(OnFirstTaskButtonClicked);
            _sendTaskButton.onClick.AddListener(OnSendHomeworkPressed);
            _showDeleteConfirmationButton.onClick.AddListener(OnConfirmDeletePressed);
            _confirmDeleteTasksButton.onClick.AddListener(OnConfirmDeleteHomeworksPressed);
            _createTaskView.CreateTaskConfirmed += OnCreateHomeworkConfirmed;
            ClassHeader.ClassChanged += OnClassChanged;
        }

        protected override void UnsubscribeEvents()
        {
            base.UnsubscribeEvents();
            ClassHeader.ClassChanged -= OnClassChanged;
            _enableDeleteModeButton.onClick.RemoveListener(EnableHomeworkDeleteMode);
            _cancelDeleteModeButton.onClick.RemoveListener(DisableHomeworkDeleteMode);
            _createTaskButton.onClick.RemoveListener(OnAddHomeworkClicked);
            _createFirstTaskButton.onClick.RemoveListener(OnFirstTaskButtonClicked);
            _createFirstTaskButton.onClick.RemoveListener(OnAddHomeworkClicked);
            _sendTaskButton.onClick.RemoveListener(OnSendHomeworkPressed);
            _showDeleteConfirmationButton.onClick.RemoveListener(OnConfirmDeletePressed);
            _confirmDeleteTasksButton.onClick.RemoveListener(OnConfirmDeleteHomeworksPressed);
            _createTaskView.CreateTaskConfirmed -= OnCreateHomeworkConfirmed;
        }

        protected override async UniTask OnProgrammeChangedAsync(Programme programme)
        {
            // The programme button stays disabled while the load runs, so a second programme
            // change cannot start before the rows are rebuilt.
            _changeProgrammeButton.IsInteractable = false;
            await base.OnProgrammeChangedAsync(programme);
            await LoadHomeworksForProgramme(programme);
            _changeProgrammeButton.IsInteractable = true;
        }

        private void OnClassChanged(ClassDTO classInfo)
        {
            // A class change only sets up the programme button again. It does not reload the rows.
            _changeProgrammeButton.Init(programmeLibrary);
        }

        private async UniTask LoadHomeworksForProgramme(Programme programme)
        {
            RemoveAllHomeworksFromList();
            SelectedProgramme = programme;

            // Flattens grades into buildings and then into lessons. For example, two non-demo
            // grades with three buildings of four lessons each give one sequence of 24 lessons.
            var lessons = gradeDataProvider.GetGradesOfProgramme(programme).NonDemoGrades.SelectMany(g => g.Buildings)
                .SelectMany(b => b.Lessons);
            _lessonsForCurrentProgramme = lessons;
            // The create view is given the same lessons, so new tasks are chosen from the
            // programme now shown.
            _createTaskView.SetLessonsList(lessons);

            if (SkipLoadingHomework)
            {
                SkipLoadingHomework = false;
                return;
            }

            // The empty placeholder appears when no row results. This includes the case where
            // every stored task was skipped for having no matching lesson.
            await LoadHomeworksAsync(ClassHeader.ActiveClass.ClassId);
            _emptyDataView.SetActive(_homeworkViews.Count == 0);
        }

        private async UniTask LoadHomeworksAsync(string classId)
        {
            // Keeps tasks that match both the class and the selected programme, ordered by name.
            // They are added one at a time with an await, so rows are appended to the container in
            // sorted order.
            var homeworks = dataRepository.Data.Homework.Where(task => task.classId == classId
                                                                       && task.programmeId == SelectedProgramme.Id)
                .OrderBy(h => h.name);

            foreach (var homework in homeworks)
            {
                await AddHomeworkToListAsync(homework);
            }
        }

        public async UniTask AddHomeworkToListAsync(TaskDTO homework)
        {
            // A task whose lesson is not part of this programme is skipped without a row or any
            // error.
            var lesson = _lessonsForCurrentProgramme.FirstOrDefault(l => l.LessonId == homework.lessonId);
            if (lesson == null)
            {
                return;
            }

            var taskView = await InitHomework(homework, lesson);
            _homeworkViews.Add(taskView);
            taskView.HomeworkSelected += OnHomeworkSelected;
        }

        private async UniTask<Components.TeachersTool.TaskManagement.HomeworkView> InitHomework(
            TaskDTO homework, Lesson lesson)
        {
            // The row is created under the task container and joins the shared toggle group passed
            // to it.
            var taskView = Instantiate(_homeworkViewPrefab, _taskContainer);
            await taskView.InitAsync(homework, lesson, gamesPerBuildingImageProvider, _launchExerciseAction,
                _contentToggleGroup);
            return taskView;
        }

        private void RemoveHomeworkFromList(TaskDTO homework)
        {
            // The row is found by taskId, and the rest of this method uses it directly.
            var taskView =
                _homeworkViews.FirstOrDefault(t => t.Homework.taskId == homework.taskId);
            taskView.HomeworkSelected -= OnHomeworkSelected;
            _homeworkViews.Remove(taskView);
            Destroy(taskView.gameObject);
        }

        private void OnFirstTaskButtonClicked()
        {
            // Opens the creator and hides the empty placeholder straight away, before any task
            // exists.
            OnAddHomeworkClicked();
            _emptyDataView.SetActive(false);
        }

        private void OnAddHomeworkClicked()
        {
            _createTaskView.Show();
        }

        private async void OnCreateHomeworkConfirmed(TaskDTO homework)
        {
            // The task is always posted to the repository. It is listed only when it belongs to
            // the programme on screen, so a task created for another programme shows up once that
            // programme is selected.
            dataRepository.PostHomework(homework);
            if (homework.programmeId == SelectedProgramme.Id)
            {
                await AddHomeworkToListAsync(homework);
            }
        }

        private void OnSendHomeworkPressed()
        {
            // The currently sent row is the first row flagged IsSent.
            var activeHomeworkView = _homeworkViews.FirstOrDefault(homeworkView => homeworkView.IsSent);
            var newTask = _selectedHomeworks.FirstOrDefault();
            // No change means the first selected task is already the sent one.
            var hasNoChanges = activeHomeworkView != null && newTask != null && newTask.taskId == activeHomeworkView.Homework.taskId;
            // The button is disabled and the selection cleared before any early return, so each
            // press consumes the selection even when nothing is sent.
            _sendTaskButton.interactable = false;
            _selectedHomeworks.Clear();
            if (newTask == null || hasNoChanges
                                || HomeworkUtils.IsExpired(newTask)
                                || newTask.isSent)
            {
                return;
            }

            // The previous sent task is unflagged and posted before the new one is flagged, so at
            // most one row in the list is marked as sent.
            if (activeHomeworkView != null)
            {
                activeHomeworkView.IsSent = false;
                activeHomeworkView.Homework.isSent = false;
                dataRepository.PostHomework(activeHomeworkView.Homework);
            }

            newTask.isSent = true;
            dataRepository.PostHomework(newTask);
            var homeworkView =
                _homeworkViews.FirstOrDefault(taskView => taskView.Homework.uuid == newTask.uuid);
            homeworkView.IsSent = true;
            // The toggle is turned off without notifying, so OnHomeworkSelected does not run again
            // on a selection that is already empty.
            homeworkView.HomeworkSelectedToggle.SetIsOnWithoutNotify(false);
        }

        /// <summary>
        /// Delete mode switches every row to deletion, shows the cancel and confirm buttons, and
        /// hides the listed UI. DisableHomeworkDeleteMode undoes exactly these steps.
        /// </summary>
        private void EnableHomeworkDeleteMode()
        {
            foreach (var taskView in _homeworkViews)
            {
                taskView.EnableDeleteMode();
            }

            _cancelDeleteModeButton.gameObject.SetActive(true);
            _showDeleteConfirmationButton.gameObject.SetActive(true);

            foreach (var ui in _uiToHideInDeleteMode)
            {
                ui.SetActive(false);
            }
        }

        private void DisableHomeworkDeleteMode()
        {
            foreach (var taskView in _homeworkViews)
            {
                taskView.DisableDeleteMode();
            }

            _cancelDeleteModeButton.gameObject.SetActive(false);
            _showDeleteConfirmationButton.gameObject.SetActive(false);

            foreach (var ui in _uiToHideInDeleteMode)
            {
                ui.SetActive(true);
            }
        }

        private void OnConfirmDeletePressed()
        {
            // This only opens the confirmation view. Deletion happens when its confirm button is
            // pressed.
            _confirmDeleteTaskView.SetActive(true);
        }

        private void OnConfirmDeleteHomeworksPressed()
        {
            // Each selected task is deleted in the repository first and then its row is removed.
            // Both buttons are disabled afterwards because the selection is now empty.
            foreach (var homework in _selectedHomeworks)
            {
                dataRepository.DeleteHomework(homework);
                RemoveHomeworkFromList(homework);
            }

            _selectedHomeworks.Clear();
            _showDeleteConfirmationButton.interactable = false;
            _sendTaskButton.interactable = false;
        }

        private void OnHomeworkSelected(bool isOn, TaskDTO homework)
        {
            // The selection follows the toggle state that the row reports for its task.
            if (isOn)
            {
                _selectedHomeworks.Add(homework);
            }
            else
            {
                _selectedHomeworks.Remove(homework);
            }

            var hasSelectedHomeworks = _selectedHomeworks.Count > 0;
            _showDeleteConfirmationButton.interactable = hasSelectedHomeworks;
            // Send is enabled only if some selected task belongs to a row that is neither sent nor
            // expired. For example, selecting just a sent row and an expired row enables delete
            // but leaves send disabled.
            var canSendSelectedHomeworks = _homeworkViews
                                               .Where(t => t.IsSent == false && !t.IsExpired)
                                               .Count(t => _selectedHomeworks.Contains(t.Homework))
                                           > 0;
            _sendTaskButton.interactable = canSendSelectedHomeworks;
        }
    }
}
