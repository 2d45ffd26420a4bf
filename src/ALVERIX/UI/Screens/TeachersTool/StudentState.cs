/*
 * Shows one selected student with no lesson: a single tag naming the student, and a class info
 * panel fed with that student's summed rates and the class's current homework. Selecting a lesson
 * keeps the student and moves to LessonStudentState. Clearing the student, or clicking the student
 * tag, goes back to ClassState.
 */
using System.Linq;
using ALVERIX.UI.Screens.TeachersTool.InfoPanel.Views;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.TeachersTool;
using MelvoRio.CantWaitToLearn.TeachersTool.Model;
using Zenject;

namespace ALVERIX.UI.Screens.TeachersTool
{
    /// <summary>
    /// Dashboard state for a selected student with no lesson: the student's own figures and the
    /// class's current homework.
    /// </summary>
    public class StudentState : DashboardState
    {
        [Inject] private readonly ITeachersToolDataRepository dataRepository;
        [Inject] private readonly GradeDataProvider gradeDataProvider;

        public override void SelectLesson(string lessonId)
        {
            // The lesson id is stored before the state change so the next state can read it;
            // SelectedStudentId is left as it is, so the student stays selected.
            Context.SelectedLessonId = lessonId;
            Context.SetState<LessonStudentState>();
        }

        /// <summary>
        /// A null or empty id means deselection; any other id stays in this state with the new
        /// student.
        /// </summary>
        public override void SelectStudent(string studentId)
        {
            // Deselecting the student returns to the class view.
            if (string.IsNullOrEmpty(studentId))
            {
                Context.SelectedStudentId = string.Empty;
                Context.SetState<ClassState>();
                return;
            }

            Context.SelectedStudentId = studentId;
            Context.SetState<StudentState>();
        }

        /// <summary>
        /// Exercise selection is ignored in this state.
        /// </summary>
        public override void SelectExercise(ButtonConfig exercise) { }

        public override void TagClicked(string tagId)
        {
            // Only the student tag reacts; any other tag id is ignored.
            if (tagId != StudentTagId) return;
            Context.SelectedStudentId = string.Empty;
            Context.SetState<ClassState>();
        }

        public override void Set()
        {
            // Tags from the previous state are removed first, so only the student tag remains.
            Context.TagManager.ClearAll();
            // A null student name shows as an empty label.
            Context.TagManager.AddTag(StudentTagId, Context.SelectedStudentName ?? "");

            // Rates of other students are dropped before SumPerParam totals them per parameter.
            var rates = LessonState.SumPerParam(dataRepository.Data.UserRates.Where(ur => ur.studentId == Context.SelectedStudentId)).ToList();

            // Homework is kept only for the active class and the selected programme, and only if
            // it is sent and not expired. Where is deferred, so this filter runs when the panel
            // enumerates it, not here.
            var homeworks = dataRepository.Data.Homework.Where(task => task.classId == Context.Header.ActiveClass.ClassId
                                                                       && task.programmeId == Context.SelectedProgramme.Id
                                                                       && task.isSent
                                                                       && !HomeworkUtils.IsExpired(task));

            var infoPanel = Context.InfoPanels.Select<ClassInfoPanel>();
            infoPanel.Init(rates, homeworks, gradeDataProvider);
            Context.InfoPanels.Show<ClassInfoPanel>(infoPanel);
        }

        public override void Unset() { }
    }
}
