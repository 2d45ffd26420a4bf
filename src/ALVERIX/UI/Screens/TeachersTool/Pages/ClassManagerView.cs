/*
 * Builds a new class from a teacher's input and posts it to the data repository: a name, one or
 * both subject programmes, a grade, a starting lesson for each programme and the students.
 * InitClassManager has to run before Show, because it supplies the view manager used to leave the
 * page and sets up the lesson list. Show subscribes the UI events, lists the profiles this teacher
 * has invited, and loads the grades for both programmes; Hide unsubscribes and clears the state.
 * The grade toggles, subject toggles and lesson pickers share the selected grade index, the active
 * programme id and the programme-to-lesson map that ends up in the posted class.
 */
using ALVERIX.UI.Screens.TeachersTool.Pages;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.Programme.Controller;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.Scenes.GamesPerBuilding;
using MelvoRio.CantWaitToLearn.TeachersTool;
using MelvoRio.CantWaitToLearn.TeachersTool.Model;
using MelvoRio.CantWaitToLearn.Grades;
using Zenject;
using System;
using UnityEngine.UI.Extensions;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
// using MelvoRio.Localization;
using ALVERIX.UI.Screens.TeachersTool.Pages;
// using ALVERIX.UI.Screens.TeachersTool.Controllers;
using TMPro;
using Polyglot;
using Sirenix.Utilities;

namespace ALVERIX.UI.Screens.TeachersTool.Pages
{
	public class ClassManagerView : TeachersToolPage
	{
		[SerializeField]
		private Button _backButton;

		[SerializeField]
		private Toggle _toggleMath;

		[SerializeField]
		private Toggle _toggleRead;

		[SerializeField]
		private SelectLessonsList _selectStartFromLessonList;

		[SerializeField]
		private Button _addKidsButton;

		[SerializeField]
		private Button _mathStartFromButton;

		[SerializeField]		
		private Button _readingStartFromButton;

		[SerializeField]
		private SelectStudentsList _selectStudentsList;

		[SerializeField]
		private TMP_InputField _className;

		[SerializeField]
		private LocalizedTextMeshProUGUI _mathLessonText;

		[SerializeField]
		private LocalizedTextMeshProUGUI _readLessonText;

		[SerializeField]
		private GameObject _startFromPanel;

		[SerializeField]
		private ScrollRect _scrollRect;

		[SerializeField]
		private Button _confirmButton;

		[SerializeField]
		private GameObject _studentsField;

		[SerializeField]
		private Toggle[] _gradeToggles;

		[SerializeField]
		private List<GameObject> _fieldsToHide;
			
		/// <summary>
		/// Filled by Zenject injection, not through the inspector.
		/// </summary>
		[Inject]
		private readonly ITeachersToolDataRepository dataRepository;
		
		[Inject]
		private readonly ProgrammeLibrary programmeLibrary;
		
		[Inject]
		private readonly GradeDataProvider gradeDataProvider;
		
		[Inject]
		private readonly GamesPerBuildingImageProvider gamesPerBuildingImageProvider;
		
		[Inject]
		private readonly ChangeProgrammeCommand.Factory changeProgrammeCommandFactory;

		private ViewManager _pageViewManager;
		/// <summary>
		/// True while at least one subject toggle is on; it controls whether _fieldsToHide are
		/// visible.
		/// </summary>
		private bool _isOpen;
		/// <summary>
		/// Indexes both _gradeToggles and the non-demo grade lists, so the toggle order has to
		/// match the grade order.
		/// </summary>
		private int _selectedGradeIndex = 0;
		/// <summary>
		/// The programme that OnLessonsSelected writes to, so callers set it before passing lessons
		/// in.
		/// </summary>
		private string _activeProgrammeId;
		/// <summary>
		/// Maps a programme id to its starting lesson id, one entry per programme; choosing again
		/// overwrites the entry.
		/// </summary>
		private readonly Dictionary<string, string> _startFromLessons = new();
		private List<string> _selectedStudents = new();
		private List<Grade> _mathGrades = new();
		private List<Grade> _readGrades = new();
		public Toggle MathProgrammeToggle => _toggleMath;
		/// <summary>
		/// Needs at least two grade toggles to be assigned.
		/// </summary>
		public Toggle SecondGradeContentToggle => _gradeToggles[1];
		public TMP_InputField GroupName => _className;

		public bool IsStudentsFieldVisible
		{
			get
			{
				return _studentsField.activeSelf;
			}

			set
			{
				_studentsField.SetActive(value);
			}
		}

		/// <summary>
		/// Passes launchExerciseAction on to the lesson list, which uses it to start exercises from
		/// that list.
		/// </summary>
		public void InitClassManager(ViewManager teachersToolViewManager, Func<ButtonConfig, UniTask> launchExerciseAction)
		{
			_pageViewManager = teachersToolViewManager;

			_selectStartFromLessonList.Init(gamesPerBuildingImageProvider, launchExerciseAction);

			_studentsField.SetActive(true);
		}

		public override async UniTask Show()
		{
			await base.Show();
			
			SubscribeEvents();

			// Takes the student uuids from invites sent by the current teacher, then finds the
			// profiles with those uuids.
			var idsInvitedStudents = dataRepository.Data.TeacherInvites.Where(invite => invite.teacherUuid == dataRepository.TeacherId).Select(inv => inv.studentUuid);
			var profilesInviters = dataRepository.Data.Profiles.Where(profile => idsInvitedStudents.Contains(profile.uuid));

			_selectStudentsList.AddRange(profilesInviters);
			
			// These awaits run one after the other, and each runs a ChangeProgrammeCommand, so
			// reading is the last programme switched to during Show.
			_mathGrades = await LoadGradesForProgramme("ua-uk-math");
			_readGrades = await LoadGradesForProgramme("ua-uk-reading");

			// Stays disabled until ValidateConfirmButton finds a name, a subject and a grade.
			_confirmButton.interactable = false;
		}


		public override UniTask Hide()
		{	
			UnsubscribeEvents();

			_selectStudentsList.ClearAll();

			_mathGrades.Clear();
			_readGrades.Clear();
			_selectedStudents.Clear();

			ResetFields();

			// Events are already unsubscribed, so the toggle changes made in ResetFields don't
			// reach OnSubjectToggleValueChanged; the dependent fields and panel are therefore
			// hidden here directly.
			_fieldsToHide.ForEach(field =>
			{
				field.SetActive(false);
			});
			_startFromPanel.SetActive(false);
			return base.Hide();
		}

		public void ResetFields()
		{
			_className.text = string.Empty;
			_confirmButton.interactable = false;
			_gradeToggles.ForEach(t => t.isOn = false);
			_toggleRead.isOn = false;
			_toggleMath.isOn = false;
		}

		protected override void SubscribeEvents()
		{
			_backButton.onClick.AddListener(OnBackClicked);
			_toggleMath.onValueChanged.AddListener(OnSubjectToggleValueChanged);
			_toggleRead.onValueChanged.AddListener(OnSubjectToggleValueChanged);
			_addKidsButton.onClick.AddListener(OnAddKidsButtonClicked);
			_className.onValueChanged.AddListener(OnClassNameChanged);
			_mathStartFromButton.onClick.AddListener(OnMathStartFromButtonClicked);
            _readingStartFromButton.onClick.AddListener(OnReadingStartFromButtonClicked);
			_selectStartFromLessonList.LessonsSelected += OnStartLessonSelected;
			_selectStudentsList.StudentsSelected += OnStudentsSelected;

			// Copying i into index gives each lambda its own value; a lambda that captured the
			// loop variable itself would see the value it holds after the loop ends.
			for (var i = 0; i < _gradeToggles.Length; i++)
            {
                var index = i;
                _gradeToggles[index].onValueChanged.AddListener((isOn) => OnGradeToggleValueChanged(isOn, index));
            }
			_confirmButton.onClick.AddListener(OnConfirmClicked);
		}

		protected override void UnsubscribeEvents()
		{
			_backButton.onClick.RemoveListener(OnBackClicked);
			_toggleMath.onValueChanged.RemoveListener(OnSubjectToggleValueChanged);
			_toggleRead.onValueChanged.RemoveListener(OnSubjectToggleValueChanged);
			_addKidsButton.onClick.RemoveListener(OnAddKidsButtonClicked);
			_className.onValueChanged.RemoveListener(OnClassNameChanged);
			_mathStartFromButton.onClick.RemoveListener(OnMathStartFromButtonClicked);
            _readingStartFromButton.onClick.RemoveListener(OnReadingStartFromButtonClicked);
			_selectStartFromLessonList.LessonsSelected -= OnStartLessonSelected;
			_selectStudentsList.StudentsSelected -= OnStudentsSelected;
			// The grade listeners are anonymous lambdas that can't be removed by reference, so
			// every listener on these toggles is cleared.
			_gradeToggles.ForEach(toggle => toggle.onValueChanged.RemoveAllListeners());
			_confirmButton.onClick.RemoveListener(OnConfirmClicked);
		}

		private void OnConfirmClicked()
		{
			// One GUID serves as both uuid and ClassId, and the ClassUser records point to it
			// through classUuid.
			var uuid = Guid.NewGuid().ToString();
			var dto = new ClassDTO
			{
				uuid = uuid,
				ClassId = uuid,
				Name = _className.text,
				StartFromLessons = _startFromLessons.Select(startFromLesson => new StartFromLesson() 
				{ 
					ProgrammeId = startFromLesson.Key,
					LessonId = startFromLesson.Value
				}).ToList()
			};
			dataRepository.PostClass(dto);

			

			// The teacher is also added as a member of the class; the check prevents a second
			// entry when the teacher is already selected.
			if (!_selectedStudents.Contains(dataRepository.TeacherId))
			{
				_selectedStudents.Add(dataRepository.TeacherId);
			}

			// Creates one ClassUser per selected id, each with a new uuid of its own.
			var classUsersDtos = _selectedStudents.Select(userId => new ClassUser
			{
				uuid = Guid.NewGuid().ToString(),
				classUuid = dto.ClassId,
				userUuid = userId
			});

			dataRepository.PostClassUsers(classUsersDtos);

			_selectedStudents.Clear();
			_className.text = string.Empty;
			
			_pageViewManager.Show<DashboardView>();
		}

		private void ValidateConfirmButton()
		{
			// Only a truly empty name fails this check; a name of just spaces, such as "  ",
			// counts as set.
			var hasName = _className.text != string.Empty;
			var hasSubject = _toggleMath.isOn || _toggleRead.isOn;
			var hasGrade = _gradeToggles.Any(t => t.isOn);
			_confirmButton.interactable = hasName && hasSubject && hasGrade;
		}

		private void OnClassNameChanged(string className)
		{
			ValidateConfirmButton();
		}

		private void OnSubjectToggleValueChanged(bool isOn)
		{
			_isOpen = _toggleMath.isOn || _toggleRead.isOn;
			
			_fieldsToHide.ForEach(field =>
			{
				field.SetActive(_isOpen);
			});

			// When a subject is switched off, its stored lesson is removed and
			// LoadAndSelectLessons then stores the first lesson of the selected grade for it
			// again.
			if (_toggleMath.isOn == false)
			{
				_startFromLessons.Remove("ua-uk-math");
				LoadAndSelectLessons("ua-uk-math");
			}
			if (_toggleRead.isOn == false)
			{
				_startFromLessons.Remove("ua-uk-reading");
				LoadAndSelectLessons("ua-uk-reading");
			}
			
			if (_isOpen)
			{
				// Forces a layout pass so that the newly shown fields count toward the content
				// height before the view scrolls to the bottom.
				Canvas.ForceUpdateCanvases();
				_scrollRect.ScrollToBottom();
			}
			else		
			{
				_startFromPanel.SetActive(false);
				// Turning off the grade toggles fires OnGradeToggleValueChanged for each toggle
				// that changes.
				_gradeToggles.ForEach(t => t.isOn = false);
			}

			ValidateConfirmButton();
		}

		private void OnAddKidsButtonClicked()
		{
			_selectStudentsList.gameObject.SetActive(true);
		}

		private void OnMathStartFromButtonClicked()
		{
			ShowSelectStartFromLessonListAsync("ua-uk-math");
		}

		private void OnReadingStartFromButtonClicked()
		{
			ShowSelectStartFromLessonListAsync("ua-uk-reading");
		}

		/// <summary>
		/// Shows the lessons of every non-demo grade of the programme in one flat list, then
		/// highlights the stored lesson together with the current grade index.
		/// </summary>
		private async void ShowSelectStartFromLessonListAsync(string programmeId)
		{
			_activeProgrammeId = programmeId;
			var grades = await LoadGradesForProgramme(programmeId);

			IEnumerable<Lesson> lessons = grades.SelectMany(g => g.Buildings).SelectMany(b => b.Lessons);

			_selectStartFromLessonList.ClearAll();
			_selectStartFromLessonList.AddRange(lessons);
			_selectStartFromLessonList.gameObject.SetActive(true);

			if(_startFromLessons[programmeId] != null)
			{
				_selectStartFromLessonList.SetActiveItem(_startFromLessons[programmeId], _selectedGradeIndex);
			}
		}

		private void OnStudentsSelected(IEnumerable<string> students)
		{
			// Stores a copy of the selection so the list can change independently of the source
			// sequence.
			_selectedStudents = new(students);
		}

		private void OnLessonsSelected(IEnumerable<Lesson> enumerable)
		{
			// Only the first lesson counts; an empty sequence leaves the stored lesson and its
			// label as they were.
			var lesson = enumerable.FirstOrDefault();
			if (lesson == null)
			{
				return;
			}
			// For example, with _activeProgrammeId "ua-uk-math" and lesson id L, the map gets math
			// → L and the math label shows that lesson's description key.
			_startFromLessons[_activeProgrammeId] = lesson.LessonId;

			switch (_activeProgrammeId)
			{
				case "ua-uk-math":
					_mathLessonText.Key = lesson.DescriptionLocalizationKey;
					break;
				case "ua-uk-reading":
					_readLessonText.Key = lesson.DescriptionLocalizationKey;
					break;
			}
		}

		private void OnStartLessonSelected(IEnumerable<Lesson> enumerable, int gradeIndex)
		{
			OnLessonsSelected(enumerable);
			// When the chosen lesson belongs to another grade, the index is updated first and the
			// matching toggle is turned on; its handler then finds the lesson already inside that
			// grade and keeps it.
			if(_selectedGradeIndex != gradeIndex)
			{
				_selectedGradeIndex = gradeIndex;
				_gradeToggles[gradeIndex].isOn = true;
			}
		}

		private void SetStartFromLessons()
		{
			LoadAndSelectLessons("ua-uk-math");
			LoadAndSelectLessons("ua-uk-reading");
		}

		/// <summary>
		/// Keeps the stored lesson if it belongs to the selected grade and otherwise stores that
		/// grade's first lesson. Example: if grade index 1 is selected and the math lesson comes
		/// from grade 0, the first lesson of grade 1 replaces it.
		/// </summary>
		private void LoadAndSelectLessons(string programmeId)
		{
			_activeProgrammeId = programmeId;
			var grades = _activeProgrammeId == "ua-uk-math" ? _mathGrades : _readGrades;
			
			var lessons = LoadLessonsForGrade(grades, _selectedGradeIndex);

			// With no stored entry, or an empty grade list that gives no lessons,
			// OnLessonsSelected gets the list and does nothing if it is empty.
			var hasLessonSelected =_startFromLessons.TryGetValue(programmeId, out var currentLessonId);
			if (!hasLessonSelected || !lessons.Any(l => l.LessonId == currentLessonId))
			{			
				OnLessonsSelected(lessons);
			}
			
		}

		private void OnBackClicked()
		{
			_pageViewManager.Show<DashboardView>();
		}

		private async UniTask<List<Grade>> LoadGradesForProgramme(string programmeId)
		{
			// Takes the first programme whose Id matches; when none matches, an error is logged
			// and an empty list is returned.
			var programme = programmeLibrary.Programmes.Where(p => p.Id == programmeId).FirstOrDefault();
			
			if (programme == null)
			{
				Debug.LogError("Programme is null");
				return new List<Grade>();
			}

			// Switching to this programme is awaited before its grades are read from
			// gradeDataProvider.
			var command = changeProgrammeCommandFactory.Create(programme.Id);
			await command.Execute();

			return gradeDataProvider.GetGradesOfProgramme(programme).NonDemoGrades.ToList();
		}

		private List<Lesson> LoadLessonsForGrade(List<Grade> grades, int selectedGrade = 0)
		{
			// The bounds check reads the field, while the lookup uses the parameter; every caller
			// here passes _selectedGradeIndex, so the two values match.
			if(_selectedGradeIndex >= grades.Count)
			{				
				Debug.LogError("Failed to load lessons");
				return new();
			}

			var grade = grades[selectedGrade];
			return grade.Buildings.SelectMany(b => b.Lessons).ToList();
		}
		/// <summary>
		/// Turning a toggle off leaves the index as it was; the start-from panel stays visible
		/// while any grade toggle is on, and the stored lessons for both programmes are checked
		/// against the current grade again.
		/// </summary>
		private void OnGradeToggleValueChanged(bool isOn, int gradeIndex)
		{
			if (isOn) 
			{
				_selectedGradeIndex = gradeIndex;
			}

			if(_gradeToggles.Any(t => t.isOn)) 
			{
				_startFromPanel.SetActive(true);
			}
			else 
			{
				_startFromPanel.SetActive(false);
			}

			SetStartFromLessons();

			ValidateConfirmButton();
		}
	}
}
