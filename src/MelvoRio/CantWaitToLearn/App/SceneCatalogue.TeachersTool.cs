using System.Collections.Generic;
using System.Linq;
using _UkraineMath.Scripts.TeacherSearch.View;
using ALVERIX.Tutorial;
using ALVERIX.UI;
using ALVERIX.UI.Screens;
using ALVERIX.UI.Screens.TeacherSearch.View;
using ALVERIX.UI.Screens.TeachersTool;
using ALVERIX.UI.Screens.TeachersTool.Header;
using ALVERIX.UI.Screens.TeachersTool.InfoPanel.Views;
using ALVERIX.UI.Screens.TeachersTool.Pages;
using MelvoRio.CantWaitToLearn.TeachersTool;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace MelvoRio.CantWaitToLearn.App
{
    public static partial class SceneCatalogue
    {
        static partial void RegisterTeachersTool()
        {
            SceneManager.RegisterScene("TeacherTool", BuildTeacherTool);
        }

        /// <summary>
        /// The teachers' tool: the installer's page templates (kept under an inactive object, so
        /// only the ViewManager's copies run), the screen with its sidebar and tutorial.
        /// </summary>
        private static void BuildTeacherTool()
        {
            // The installer component is read off the object that Context returns.
            var installer = Context(typeof(TeacherToolInstaller)).GetComponent<TeacherToolInstaller>();
            var templates = new GameObject("PageTemplates");
            templates.SetActive(false);

            var dashboard = TeachersToolPage<DashboardView, DashboardHeader>(templates);
            var panels = dashboard.InfoPanelCanvas;
            // Four panels, in this order: class, lesson, lesson exercise, student exercise.
            Set(dashboard, "_infoPanels", new View[]
            {
                Child<ClassInfoPanel>(panels), Child<LessonInfoPanel>(panels),
                Child<LessonExerciseInfoPanel>(panels), Child<LessonStudentExerciseInfoPanel>(panels),
            });

            var classManager = TeachersToolPage<ClassManagerView, TeachersToolHeader>(templates);
            // Toggles Grade1 to Grade4, for the class manager and again for its start-from-lesson
            // list.
            Set(classManager, "_gradeToggles", GradeToggles(classManager));
            // Transform.Find with a plain name searches direct children only, so
            // _selectStartFromLessonList must sit right under the page.
            var startLessons = classManager.transform.Find("_selectStartFromLessonList").GetComponent<SelectLessonsList>();
            Set(startLessons, "_gradeToggles", GradeToggles(startLessons));

            var homework = TeachersToolPage<HomeworkManagerView, ClassHeader>(templates);
            Swap(homework, "_changeProgrammeButton", homework.ChangeProgrammeButton);
            // The create-task form's lesson rows: a template in the list whose toggle is in the list's
            // toggle group (the tutorial switches the group's allowSwitchOff).
            var taskLessons = homework.CreateTaskView.LessonList;
            var lessonRow = Child<SelectLessonsListItem>(taskLessons, "_itemPrefab");
            lessonRow.Toggle.group = taskLessons.gameObject.AddComponent<ToggleGroup>();
            Set(taskLessons, "_itemPrefab", lessonRow);
            Field<Polyglot.LocalizedTextMeshProUGUI>(homework.CreateTaskView, "_inputTaskNamePlaceholder").Key = "tt-create-task-name-placeholder";

            // The find-student-by-code panel of the student picker starts closed, with its two pages.
            var studentManager = TeachersToolPage<StudentManagerView, ClassHeader>(templates);
            var search = studentManager.SelectStudentsToClassList.transform.Find("_studentSearchView").GetComponent<StudentSearchView>();
            search.gameObject.SetActive(false);
            // Two pages: by code, then confirm. There is no symbol page here.
            Set(search, "_views", new FindTeacherView[] { Child<FindTeacherByCodeView>(search), Child<ConfirmStudentView>(search) });

            // Listed in a different order from creation: homework is made before the student
            // manager but comes after it here.
            installer._viewPrefabs = new List<View>
            {
                dashboard, classManager, studentManager, homework,
                TeachersToolPage<DaybookView, TeachersToolHeader>(templates),
            };

            var screen = Root<TeachersToolScreen>();
            var sidebar = screen.transform.Find("_sidebar").GetComponent<Sidebar>();
            var tutorial = screen.transform.Find("_tutorial").GetComponent<TutorialController>();
            tutorial.gameObject.SetActive(false);
            var config = ScriptableObject.CreateInstance<TutorialConfigSO>();
            // 45 blank steps and 11 focus mask configs, so their indices run 0 to 44 and 0 to 10.
            config.Steps = Enumerable.Range(0, 45).Select(_ => ScriptableObject.CreateInstance<TutorialStepSO>()).ToArray();
            tutorial.Config = config;
            tutorial.FocusMaskConfigs = Enumerable.Range(0, 11).Select(_ => ScriptableObject.CreateInstance<FocusMaskConfigSO>()).ToArray();
            var script = Child<TeacherToolTutorialScript>(tutorial, "_script");
            Set(tutorial, "_script", script);
            // Swap rather than Set, so a blank _sidebar child under the script is destroyed unless
            // it is the sidebar itself.
            Swap(script, "_sidebar", sidebar);
        }

        /// <summary>A page template with the header its code casts to and the programme choices.</summary>
        private static TPage TeachersToolPage<TPage, THeader>(GameObject templates)
            where TPage : TeachersToolPage where THeader : TeachersToolHeader
        {
            var page = Child<TPage>(templates.transform);
            // The header is replaced by a child named Header only when it is not already a
            // THeader. A null Header is never THeader, so it is replaced too.
            if (!(page.Header is THeader)) Swap(page, "Header", Child<THeader>(page, "Header"));
            // Every page gets the same two programme choices, math then reading.
            Set(page.ChangeProgrammeButton, "_items", new[]
            {
                new ChangeProgrammeButtonKvp { ProgrammeId = "ua-uk-math" },
                new ChangeProgrammeButtonKvp { ProgrammeId = "ua-uk-reading" },
            });
            return page;
        }

        private static Toggle[] GradeToggles(Component parent)
            => Enumerable.Range(1, 4).Select(grade => Child<Toggle>(parent, "Grade" + grade)).ToArray();

        /// <summary>Sets a serialized field in place of the blank object the scene made for it.</summary>
        private static void Swap(Component owner, string field, Component value)
        {
            var blank = owner.transform.Find(field);
            // Comparing with value.transform keeps Swap from destroying the very object it is
            // about to set, for example when value is itself the child named field.
            if (blank != null && blank != value.transform) Object.DestroyImmediate(blank.gameObject);
            Set(owner, field, value);
        }
    }
}
