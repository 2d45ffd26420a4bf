/*
 * Drives the teacher dashboard as a state machine. It creates one instance of each dashboard
 * state, injects them, and forwards lesson, student, exercise and tag input to whichever state is
 * current. It also serves as the shared context for those states. That context holds the view
 * references assigned from outside, the lesson, student, exercise and programme selections, and
 * helpers derived from them. The view properties must be set before a state that uses them is
 * entered.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.Scenes.GamesPerBuilding;
using MelvoRio.CantWaitToLearn.TeachersTool;
using MelvoRio.CantWaitToLearn.TeachersTool.Model;
using ALVERIX.UI.Screens.TeachersTool.InfoPanel.Views.Components;
using Zenject;
using ALVERIX.UI.Screens.TeachersTool.Header;
using ALVERIX.Utils;
using MelvoRio.CantWaitToLearn.Exercise;


namespace ALVERIX.UI.Screens.TeachersTool
{
    public class DashboardStateManager : StateManager<DashboardStateManager>
    {
        private readonly DashboardState[] _states;

        [Inject] private readonly ITeachersToolDataRepository dataRepository;
        [Inject] private readonly GamesPerBuildingImageProvider gamesPerBuildingImageProvider;
        [Inject] private readonly GradeDataProvider gradeDataProvider;
        [Inject] private readonly ExerciseConfigProvider exerciseConfigProvider;

        /// <summary>
        /// Null when the current state is not a DashboardState, so the forwarding methods below
        /// rely on a dashboard state being active.
        /// </summary>
        private DashboardState DashboardState => CurrentState as DashboardState;
        public Lesson SelectedLesson => gradeDataProvider.LessonsByLessonId[SelectedLessonId];
        public string SelectedStudentName => dataRepository.Data.Profiles.FirstOrDefault(p => p.uuid == SelectedStudentId).name;
        public GamesPerBuildingImageProvider GamesPerBuildingImageProvider => gamesPerBuildingImageProvider;
        public DashboardHeader Header { get; set; }
        public DashboardChart Chart { get; set; }
        public GameObject ContentContainer { get; set; }
        public GameObject SelectLessonHintPanel { get; set; }
        public TagManager TagManager { get; set; }
        public DashboardStudentList StudentList { get; set; }
        public ViewManager InfoPanels { get; set; }
        public string SelectedLessonId { get; set; }
        public ButtonConfig SelectedExercise { get; set; }
        public Programme SelectedProgramme { get; set; }
        /// <summary>
        /// Re-evaluated on each enumeration against the header's active class, so it follows class
        /// changes without being refreshed.
        /// </summary>
        public IEnumerable<ClassUser> ClassUsers => dataRepository.Data.ClassesAndUsers
                .Where(cau => cau.classUuid == Header.ActiveClass.ClassId);

        public IEnumerable<ClassUser> ClassStudents => ClassUsers.Where(cu =>
            {
                var user = dataRepository.Data.Users.FirstOrDefault(u => u.uuid == cu.userUuid);
                return user != null && user.role == "Student";
            });

        private string _selectedStudentId;
        public string SelectedStudentId
        {
            get => _selectedStudentId;
            set
            {
                _selectedStudentId = value;
                // Null or empty clears every selection in the student list, which therefore must
                // already be assigned; a non-empty ID is only stored.
                if (string.IsNullOrEmpty(value))
                {
                    StudentList.UnselectAll();
                }
            }
        }


        public DashboardStateManager(DiContainer diContainer, UI.View[] infoPanels)
        {
            // The manager is injected before the states so its own repository and providers are
            // ready, then each state receives its dependencies.
            diContainer.Inject(this);

            // The states are created once here and reused; SetState switches between these
            // instances rather than making new ones.
            _states = new DashboardState[]
            {
                new ClassState(),
                new LessonState(),
                new StudentState(),
                new LessonStudentState(),
                new LessonExerciseState(),
                new LessonStudentExerciseState(),
            };

            foreach (var state in _states)
            {
                diContainer.Inject(state);
            }

            // Only info panel views that implement IExerciseGrid get their grid set up with the
            // image provider.
            foreach (var exerciseGridContainer in infoPanels.OfType<IExerciseGrid>())
            {
                exerciseGridContainer.ExerciseGrid.Init(gamesPerBuildingImageProvider);
            }
        }

        public void SelectLesson(string lessonId)
            => DashboardState.SelectLesson(lessonId);

        public void SelectExercise(ButtonConfig exercise)
            => DashboardState.SelectExercise(exercise);

        public void SelectStudent(string studentId)
            => DashboardState.SelectStudent(studentId);

        public void TagClicked(string tagId)
            => DashboardState.TagClicked(tagId);

        public void SetState<T>() where T : DashboardState
        {
            // Picks the preallocated instance of type T from the state array via FirstOfType and
            // hands it to the base SetState.
            SetState(_states.FirstOfType<T>());
        }

        public string GetLessonShortName()
        {
            var lessonPrefix = SelectedLesson.IsAssessment ? "Тест" : "Урок";
            // For an assessment the first character of the short name is dropped and the rest
            // trimmed, e.g. "A 2" becomes "2" after the assessment prefix; other lessons keep
            // their short name after the lesson prefix.
            var lessonShortName = SelectedLesson.IsAssessment ? SelectedLesson.ShortName.Substring(1, SelectedLesson.ShortName.Length - 1).Trim() : SelectedLesson.ShortName;

            return $"{lessonPrefix} {lessonShortName}";
        }

        /// <summary>
        /// Returns null when the provider yields no config for the selected exercise ID.
        /// </summary>
        public string GetSelectedExerciseNumberLocalizationKey()
            => exerciseConfigProvider.GetExerciseConfig(SelectedExercise.ExerciseId)?.StudentFacingDescriptionLocalizationKey;
    }
}
