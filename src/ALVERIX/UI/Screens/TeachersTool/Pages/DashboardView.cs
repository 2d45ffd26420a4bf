/*
 * Runs the teachers' dashboard page. It connects the header, chart, student list, tags and info
 * panels to a DashboardStateManager and passes their events on to it. InitDashboard must run
 * before Show, because the event wiring and the handlers use the managers it builds. Show attaches
 * all handlers and uses the repository's class count to show either the empty-class view or the
 * chart. Hide removes the same handlers. Creating a class goes to the page ViewManager, and
 * launching an exercise goes to a delegate given at init.
 */
using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using ALVERIX.UI.Screens.TeachersTool.Header;
using ALVERIX.UI.Screens.TeachersTool.InfoPanel.Views;
using ALVERIX.UI.Screens.TeachersTool.InfoPanel.Views.Components;
using UnityEngine;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.Grades;
using Zenject;
#pragma warning disable 649

namespace ALVERIX.UI.Screens.TeachersTool.Pages
{
    /// <summary>
    /// Unity assigns the serialized fields in the inspector, and Zenject fills the [Inject] fields.
    /// </summary>
    public class DashboardView: TeachersToolPage
    {
        [SerializeField] private GameObject _contentContainer;
        [SerializeField] private DashboardChart _chart;
        [SerializeField] private TagManager _tagManager;
        [SerializeField] private DashboardStudentList _studentList;
        [SerializeField] private Button _addClassButton;
        [SerializeField] private GameObject _selectLessonHintPanel;
        [SerializeField] private Button _refreshButton;
        /// <summary>
        /// Both the info panel ViewManager and the state manager built in InitDashboard use this
        /// array.
        /// </summary>
        [SerializeField] private View[] _infoPanels;
        [SerializeField] private GameObject _emptyClassListView;
        [SerializeField] private Button _emptyClassViewBackButton;
        [SerializeField] private CanvasGroup _studentListCanvas;
        [SerializeField] private CanvasGroup _infoPanelCanvas;
        [SerializeField] private GameObject _title;
        
        [Inject] private readonly MelvoRio.CantWaitToLearn.TeachersTool.ITeachersToolDataRepository dataRepository;
        [Inject] private readonly Zenject.DiContainer diContainer;
        [Inject] private readonly MelvoRio.CantWaitToLearn.Programme.Model.ProgrammeLibrary programmeLibrary;

        private DashboardStateManager _stateManager;
        private ViewManager _pageViewManager;
        private ViewManager _infoPanelManager;
        private Func<ButtonConfig, UniTask> _launchExerciseAction;

        public Button AddGroupButton => _addClassButton;
        public DashboardChart Chart => _chart;
        public TagManager TagManager => _tagManager;
        public DashboardStudentList StudentList => _studentList;
        public DashboardStateManager StateManager => _stateManager;
        public ViewManager InfoPanels => _infoPanelManager;
        public CanvasGroup StudentListCanvas => _studentListCanvas;
        public CanvasGroup InfoPanelCanvas => _infoPanelCanvas;
        /// <summary>
        /// The 'as' cast gives null when the page header is not a DashboardHeader, and then Show
        /// and the event wiring fail on it.
        /// </summary>
        public DashboardHeader DashboardHeader => Header as DashboardHeader;
        public GameObject Title => _title;
        
        /// <summary>
        /// Keeps the empty-class view and the chart exclusive. Setting true shows the empty view
        /// and hides the chart, and false does the reverse. The getter looks only at the empty
        /// view.
        /// </summary>
        public bool IsNoGroupsViewVisible
        {
            get => _emptyClassListView.activeSelf;
            set
            {
                _emptyClassListView.SetActive(value);
                _chart.gameObject.SetActive(!value);
            }
        }

        public bool IsNoGroupsViewBackButtonVisible
        {
            get => _emptyClassViewBackButton.gameObject.activeSelf;
            set => _emptyClassViewBackButton.gameObject.SetActive(value);
        }

        /// <summary>
        /// Must run before Show. It creates the info panel ViewManager that SubscribeEvents reads
        /// and the state manager that every selection handler forwards to. Both get the same
        /// _infoPanels array.
        /// </summary>
        public void InitDashboard(ViewManager pageManager, Func<ButtonConfig, UniTask> launchExerciseAction)
        {
            _pageViewManager = pageManager;
            _launchExerciseAction = launchExerciseAction;
            _infoPanelManager = new ViewManager(_infoPanels);
            _stateManager = new DashboardStateManager(diContainer, _infoPanels)
            {
                Header = DashboardHeader,
                Chart = _chart,
                ContentContainer = _contentContainer,
                SelectLessonHintPanel = _selectLessonHintPanel,
                TagManager = _tagManager,
                StudentList = _studentList,
                InfoPanels = _infoPanelManager,
            };
        }

        public void InitChangeProgrammeButton()
        {
            ChangeProgrammeButton.Init(programmeLibrary);
        }

        /// <summary>
        /// Handlers are attached before the base page shows. With zero classes, the empty view
        /// replaces the chart and the header gets no class list. Otherwise the header is filled
        /// with the classes, then the chart is shown.
        /// </summary>
        public override async UniTask Show()
        {
            SubscribeEvents();
            await base.Show();
            
            if (dataRepository.Data.Classes.Count == 0)
            {
                _emptyClassListView.SetActive(true);
                _chart.gameObject.SetActive(false);
            }
            else
            {
                DashboardHeader.SetClasses(dataRepository.Data.Classes);
                _emptyClassListView.SetActive(false);
                _chart.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Removes the handlers added in Show before the base page hides.
        /// </summary>
        public override UniTask Hide()
        {
            UnsubscribeEvents();

            return base.Hide();
        }
        
        /// <summary>
        /// Every subscription here has a matching removal in UnsubscribeEvents, so add and remove
        /// handlers in both methods together.
        /// </summary>
        protected override void SubscribeEvents()
        {
            base.SubscribeEvents();
            DashboardHeader.ClassChanged += OnClassChanged;
            DashboardHeader.CreateClassClicked += CreateClass;
            DashboardHeader.DeleteClassClicked += DeleteClass;
            _addClassButton.onClick.AddListener(CreateClass);
            _chart.LessonSelected += OnLessonSelected;
            _studentList.StudentSelected += OnStudentSelected;
            _tagManager.TagClicked += OnTagClicked;
            _infoPanelManager.Select<LessonExerciseInfoPanel>().PlayExerciseClicked += OnPlayExerciseClicked;
            _refreshButton.onClick.AddListener(OnRefreshClicked);
            _emptyClassViewBackButton.onClick.AddListener(OnShowSidebarClicked);
            // Each info panel that implements IExerciseGrid sends its exercise selections to the
            // state manager, so a new grid panel in _infoPanels is wired up without changes here.
            foreach (var exerciseGrid in _infoPanelManager.Views.OfType<IExerciseGrid>())
            {
                exerciseGrid.ExerciseGrid.ExerciseSelected += OnExerciseSelected;
            }
        }

        protected override void UnsubscribeEvents()
        {
            base.UnsubscribeEvents();
            DashboardHeader.ClassChanged -= OnClassChanged;
            DashboardHeader.CreateClassClicked -= CreateClass;
            DashboardHeader.DeleteClassClicked -= DeleteClass;
            _addClassButton.onClick.RemoveListener(CreateClass);
            _chart.LessonSelected -= OnLessonSelected;
            _studentList.StudentSelected -= OnStudentSelected;
            _tagManager.TagClicked -= OnTagClicked;
            _infoPanelManager.Select<LessonExerciseInfoPanel>().PlayExerciseClicked -= OnPlayExerciseClicked;
            _refreshButton.onClick.RemoveListener(OnRefreshClicked);
            _emptyClassViewBackButton.onClick.RemoveListener(OnShowSidebarClicked);
            foreach (var exerciseGrid in _infoPanelManager.Views.OfType<IExerciseGrid>())
            {
                exerciseGrid.ExerciseGrid.ExerciseSelected -= OnExerciseSelected;
            }
        }

        /// <summary>
        /// The programme is stored on the state manager before the switch to ClassState, so it is
        /// already set when that state is entered.
        /// </summary>
        protected override async UniTask OnProgrammeChangedAsync(MelvoRio.CantWaitToLearn.Programme.Model.Programme programme)
        {
            await base.OnProgrammeChangedAsync(programme);
            
            _stateManager.SelectedProgramme = programme;
            _stateManager.SetState<ClassState>();
        }

        /// <summary>
        /// Declared async void so it can serve as a button listener. The fetch is awaited, but its
        /// result is not used here.
        /// </summary>
        private async void OnRefreshClicked()
        {
            await dataRepository.FetchDataAsync();
        }

        private void CreateClass()
        {
            _pageViewManager.Show<ClassManagerView>();
        }

        /// <summary>
        /// The count is checked before deleting. A count of 1 means this is the last class, so the
        /// empty view is shown and the chart hidden before the list drops to 0. The class is then
        /// removed from the repository by object and by id (with its users), and then from the
        /// header.
        /// </summary>
        private void DeleteClass(MelvoRio.CantWaitToLearn.TeachersTool.Model.ClassDTO classInfo)
        {
            if (dataRepository.Data.Classes.Count == 1)
            {
                _emptyClassListView.SetActive(true);
                _chart.gameObject.SetActive(false);
            }
            
            dataRepository.DeleteClass(classInfo);
            dataRepository.DeleteClassAndUsers(classInfo.ClassId);
            DashboardHeader.RemoveClass(classInfo.ClassId);
        }

        private void OnLessonSelected(Lesson lesson)
        {
            _stateManager.SelectLesson(lesson.LessonId);
        }
        
        private void OnStudentSelected(string studentId)
        {
            _stateManager.SelectStudent(studentId);
        }

        private void OnExerciseSelected(ButtonConfig exercise)
        {
            _stateManager.SelectExercise(exercise);
        }

        /// <summary>
        /// The class argument is not used. The change-programme button is re-initialised from the
        /// programme library on every class switch.
        /// </summary>
        private void OnClassChanged(MelvoRio.CantWaitToLearn.TeachersTool.Model.ClassDTO classInfo)
        {
            ChangeProgrammeButton.Init(programmeLibrary);
        }

        private void OnTagClicked(string tagId)
        {
            _stateManager.TagClicked(tagId);
        }

        /// <summary>
        /// The task the delegate returns is not awaited, so the click handler returns at once.
        /// </summary>
        private void OnPlayExerciseClicked(ButtonConfig exercise)
        {
            _launchExerciseAction(exercise);
        }
    }
}
