/*
 * Builds the class-wide dashboard view. When the repository holds classes, it initialises the
 * chart for the header's active class. It then fills the student list with that class's student
 * profiles and their programme progress. It also fills the class info panel with summed numeric
 * user rates and the class's live homework. Choosing a lesson or student stores the choice on the
 * shared context and moves to the lesson or student state, while exercise and tag input are
 * ignored.
 */
using ALVERIX.Utils;
using IEnumerableExtensions;
using System;
using System.Linq;
using MelvoRio.CantWaitToLearn.Exercise;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.TeachersTool;
using MelvoRio.CantWaitToLearn.TeachersTool.Model;
using Zenject;


namespace ALVERIX.UI.Screens.TeachersTool
{
    public class ClassState : DashboardState
    {
        [Inject] private readonly ITeachersToolDataRepository dataRepository;
        [Inject] private readonly GradeDataProvider gradeDataProvider;
        [Inject] private readonly ExerciseConfigProvider exerciseConfigProvider;


        /// <summary>
        /// No exercise is selected at class level, so this input does nothing.
        /// </summary>
        public override void SelectExercise(ButtonConfig exercise) { }

        public override void SelectLesson(string lessonId)
        {
            Context.SelectedLessonId = lessonId;
            Context.SetState<LessonState>();
        }

        public override void SelectStudent(string studentId)
        {
            Context.SelectedStudentId = studentId;
            Context.SetState<StudentState>();
        }

        public override void TagClicked(string tagId) { }


        public override void Set()
        {
            // With no classes the chart is not initialised and both the content container and
            // lesson hint panel are hidden; the student list and info panel are still rebuilt
            // below.
            bool hasClasses = dataRepository.Data.Classes.Count > 0;

            if (hasClasses)
                Context.Chart.Init(
                    Context.Header.ActiveClass.ClassId,
                    dataRepository.Data,
                    Context.SelectedProgramme,
                    gradeDataProvider,
                    exerciseConfigProvider,
                    dataRepository.TeacherId
                );

            Context.ContentContainer.SetActive(hasClasses);
            Context.SelectLessonHintPanel.SetActive(hasClasses);

            // Keeps class members whose user record has the role "Student", deduplicates their IDs
            // through a hash set, and joins them with profiles made distinct by uuid, so each
            // student ID yields at most one profile.
            var profileDtos = dataRepository.Data.ClassesAndUsers
                .Where(cau => cau.classUuid == Context.Header.ActiveClass.ClassId)
                .Where(cu =>
                {
                    var user = dataRepository.Data.Users.FirstOrDefault(u => u.uuid == cu.userUuid);
                    return user != null && user.role == "Student";

                })
                .Select(cs => cs.userUuid).ToHashSet()
                .Join(dataRepository.Data.Profiles.DistinctBy(p => p.uuid), userId => userId, profile => profile.uuid, (userId, profile) => profile);

            Context.StudentList.ClearAll();

            var students = profileDtos.ToArray();
            for (var index = 0; index < students.Length; index++)
            {
                var student = students[index];
                // Entries are numbered from one, e.g. three students give "1. A", "2. B", "3. C";
                // the final argument is true for every entry except the last.
                Context.StudentList.Add(student.uuid, $"{index + 1}. {student.name}", index < students.Length - 1);
            }

            Context.StudentList.IsToggleEnabled(true);

            Context.StudentList.Init(dataRepository.GetProgrammeProgress(Context.SelectedProgramme.Id), gradeDataProvider, exerciseConfigProvider);

            Context.StudentList.ShowStudentsClassProgress();

            var classInfoPanel = Context.InfoPanels.Select<InfoPanel.Views.ClassInfoPanel>();
            var classUsers = dataRepository.Data.ClassesAndUsers
                .Where(cau => cau.classUuid == Context.Header.ActiveClass.ClassId);

            // Rates of any class member, not only students, are kept when their value parses as a
            // number; values are summed per param and turned back into a string, so "2" and "3.5"
            // for one param become "5.5".
            var userRates = dataRepository.Data.UserRates
                .Where(ur => classUsers.Any(cau => cau.userUuid == ur.studentId))
                .Where(userRate => int.TryParse(userRate.value, out _) || double.TryParse(userRate.value, out _))
                .GroupBy(userRate => userRate.param)
                .Select(group => new UserRateDTO { param = group.Key, value = group.Sum(x => Convert.ToDouble(x.value)).ToString() })
                .ToList();

            // Only homework for this class and programme that has been sent and has not expired is
            // passed to the panel.
            var homeworks = dataRepository.Data.Homework.Where(task => task.classId == Context.Header.ActiveClass.ClassId
                                                                       && task.programmeId == Context.SelectedProgramme.Id
                                                                       && task.isSent
                                                                       && !HomeworkUtils.IsExpired(task));

            classInfoPanel.Init(userRates, homeworks, gradeDataProvider);

            Context.InfoPanels.Show<InfoPanel.Views.ClassInfoPanel>(classInfoPanel);
            // The class view shows no tags, so any existing tags are removed.
            Context.TagManager.ClearAll();
        }


        public override void Unset() { }
    }
}
