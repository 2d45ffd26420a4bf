using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using MelvoRio.CantWaitToLearn.App;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The teachers' tool (scene "TeacherTool"), opened from AccountEntry by a teacher who signed in,
    /// against the server stand-in. Pages are the ViewManager's copies "&lt;Page&gt;(Clone)".
    /// </summary>
    public class TeachersToolTests
    {
        /// <summary>
        /// One client shared by every test here, for seeding and for reading the teacher's record
        /// back.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient();

        /// <summary>
        /// The ids that OpenTool creates and the harness of the device the teacher is signed in on;
        /// SignIn replaces Game when the teacher moves to a new device.
        /// </summary>
        private sealed class Teacher
        {
            public GameHarness Game;
            /// <summary>
            /// Both emails are derived from these ids, so the same Teacher can sign in again later.
            /// ClassId is only posted to the server when OpenTool is given withClass.
            /// </summary>
            public string Id, StudentId, ClassId;
        }

        /// <summary>
        /// Blocks until the server answers, so each seeded record exists before the next post or
        /// the sign-in. The status code is not looked at. The body must be JSON, because
        /// JsonNode.Parse throws on anything else, including an empty body.
        /// </summary>
        private static JsonNode Post(string route, object body)
        {
            var response = Http.PostAsJsonAsync($"{BackendFixture.Url}/{route}", body).GetAwaiter().GetResult();
            // Callers in OpenTool discard the parsed answer; it is returned for any test that
            // needs it.
            return JsonNode.Parse(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
        }

        /// <summary>The path of the first object in the tree whose line holds all the fragments.</summary>
        private static string FirstPath(string tree, params string[] fragments)
            => tree.Split('\n').First(line => fragments.All(line.Contains)).Trim().Split("  ")[0];

        /// <summary>The figures that an info panel's activity list shows, in order.</summary>
        private static string[] Values(string tree, string activity)
            => Regex.Matches(tree, Regex.Escape(activity + "/_valuePrefab(Clone)") + "  \"([^\"]*)\"").Select(m => m.Groups[1].Value).ToArray();

        /// <summary>
        /// Reads the teacher's whole record back. The tests look at its ClassesAndUsers,
        /// TeacherInvites, Homework and Classes arrays. GetStringAsync throws if the status is not
        /// a success, so a missing teacher fails the test here.
        /// </summary>
        private static JsonNode TeacherData(string teacherId)
            => JsonNode.Parse(Http.GetStringAsync($"{BackendFixture.Url}/api/teacher-tool/TeacherData/{teacherId}").GetAwaiter().GetResult());

        /// <summary>
        /// A teacher and an invited student on the server (optionally in a class "Клас А"); the teacher
        /// signs in and opens the tool. The tutorial is marked seen unless firstVisit; before runs first.
        /// </summary>
        private static Teacher OpenTool(bool withClass = true, bool firstVisit = false, Action<Teacher> before = null)
        {
            // BackendFixture.Url is unset until the server has started, and every route below is
            // built from it.
            BackendFixture.EnsureStarted();
            // Fresh GUIDs in every call keep users, classes and emails from clashing between
            // tests, which all share one server for the run.
            var t = new Teacher { Id = Guid.NewGuid().ToString(), StudentId = Guid.NewGuid().ToString(), ClassId = Guid.NewGuid().ToString() };
            var email = $"t{t.Id.Substring(0, 8)}@example.com";
            // The teacher's password is secret12, which SignIn types. The student gets secret1,
            // which GameHarness.LogInToProgrammeScreen types.
            Post("api/User", new { uuid = t.Id, email, password = "secret12", role = "Teacher", username = "Вчителька" });
            // Both profiles are enrolled in the maths programme from grade 1. SignIn downloads
            // that grade when the tool asks for it.
            Post("api/Profile", new { uuid = t.Id, agreement = "true", name = "Вчителька", age = 30, gender = "Female", avatarId = "avatar-1", enrollments = MathEnrollment });
            Post("api/User", new { uuid = t.StudentId, email = StudentEmail(t), password = "secret1", role = "Student", username = "Оля" });
            Post("api/Profile", new { uuid = t.StudentId, agreement = "true", name = "Оля", age = 7, gender = "Female", avatarId = "avatar-2", enrollments = MathEnrollment });
            // The invitation is what makes the student appear in the tool's student lists.
            // AddsAndRemovesInvitedStudents expects it to be deleted once the student is added to
            // a class.
            Post("api/teacher-tool/TeacherInvites", new { uuid = Guid.NewGuid().ToString(), studentUuid = t.StudentId, teacherUuid = t.Id });
            if (withClass)
            {
                // The uuid and ClassId carry the same value. StartFromLessons is sent as an empty
                // JSON array.
                Post("api/teacher-tool/Classes", new { uuid = t.ClassId, ClassId = t.ClassId, Name = "Клас А", StartFromLessons = new object[0] });
                // The teacher is posted as a class member under studentId as well. The dashboard
                // still numbers only the student, as "1. Оля".
                Post("api/teacher-tool/ClassesAndUsers", new { uuid = Guid.NewGuid().ToString(), classId = t.ClassId, studentId = t.Id });
                Post("api/teacher-tool/ClassesAndUsers", new { uuid = Guid.NewGuid().ToString(), classId = t.ClassId, studentId = t.StudentId });
            }

            // Runs after the seeding and before the sign-in, so whatever it posts or plays is
            // already on the server when the tool first loads its data.
            before?.Invoke(t);
            return SignIn(t, firstVisit);
        }

        /// <summary>The teacher signs in on a new device and opens the tool.</summary>
        private static Teacher SignIn(Teacher t, bool firstVisit = false)
        {
            // A new harness points the game at a new, empty data folder. This makes each call a
            // new device, which is why the grade download and the tutorial state both have to be
            // handled below.
            t.Game = new GameHarness().Start();
            t.Game.Do("click _registerWidgetView/LoginBtn");
            t.Game.Do($"type _formView/_emailInput t{t.Id.Substring(0, 8)}@example.com");
            t.Game.Do("type _formView/_passwordInput secret12");
            t.Game.Do("click _formView/NextBtn");
            // AcceptDownload returns at once when its panel is not shown.
            t.Game.AcceptDownload();
            // Lets the login reach AccountEntry, where the tool's button is.
            t.Game.Do("wait 2");
            // Set only after the login has started the game on this device's data, and before the
            // tool opens. The value 1 matches what a finished tutorial leaves, so the tutorial
            // does not start.
            if (!firstVisit) PlayerPrefs.SetInt("TutorialTeacherToolState", 1);
            t.Game.Do("click _accountActionButtons/_teacherToolButton");
            // Checked at once, without waiting: the click is expected to open the tool's scene
            // within the same command.
            Assert.Equal("scene: TeacherTool", t.Game.Do("scene").Trim());
            // On a fresh device the tool first has the programme's grade downloaded.
            if (t.Game.Tree().Contains("GradeSelectionController/grade-1"))
            {
                // Grade 1 is chosen because it is the grade both profiles start from.
                t.Game.Do("click GradeSelectionController/grade-1");
                t.Game.Do("click DownloadableContentView/confirmButton");
                t.Game.Do("click DownloadableContentView/startDownloadButton");
                // Gives the download time to finish before the test touches the tool's pages.
                t.Game.Do("wait 5");
            }
            return t;
        }

        /// <summary>
        /// Uses the same scheme as the teacher's email with an "s" prefix. The homework test logs
        /// the pupil in with it.
        /// </summary>
        private static string StudentEmail(Teacher t) => $"s{t.StudentId.Substring(0, 8)}@example.com";

        /// <summary>
        /// The enrollments are posted as a JSON string inside the body, not as a nested array.
        /// </summary>
        private const string MathEnrollment = "[{\"ProgrammeId\":\"ua-uk-math\",\"StartingGrade\":1}]";

        [Fact]
        public void OpensWithTheTeachersData()
        {
            // Uses the defaults: a class holding the teacher and the student, and the tutorial
            // already marked as seen.
            var game = OpenTool().Game;
            game.Do("click _sidebar/_dashboardButton");
            var tree = game.Tree();
            Assert.Contains("Клас А", tree);
            Assert.Contains("1. Оля", tree);
        }

        [Fact]
        public void TutorialPlaysOnTheFirstVisitAndCanBeCancelled()
        {
            // firstVisit leaves the saved tutorial state unset, so the tool starts its tutorial.
            var t = OpenTool(withClass: false, firstVisit: true);
            Assert.Contains("TeachersToolScreen/_tutorial/", t.Game.Tree());
            // The cancel button shows for its first 5 s only, which the player has let pass: pressed from here.
            var controllerType = typeof(SceneCatalogue).Assembly.GetType("ALVERIX.Tutorial.TutorialController");
            var controller = UnityEngine.Object.FindObjectOfType(controllerType);
            ((Button)controllerType.GetField("CancelTutorialButton").GetValue(controller)).onClick.Invoke();
            t.Game.Do("wait 1");
            Assert.DoesNotContain("TeachersToolScreen/_tutorial/", t.Game.Tree());
            // Cancelling leaves 2, while the tutorial played to its end leaves 1.
            Assert.Equal(2, PlayerPrefs.GetInt("TutorialTeacherToolState"));
        }

        [Fact]
        public void TutorialPlaysToItsEndOnceOnTheFirstVisit()
        {
            // Every target must answer "clicked", so a step whose target is missing or not yet
            // shown fails at that click. The #0 and #1 suffixes pick the first and second of the
            // student toggles that share one path.
            var t = OpenTool(withClass: false, firstVisit: true);
            // The tutorial's targets in turn: a class of maths' second grade, two students, the chart's
            // points 3 and 10 and a student, then a homework task sent.
            foreach (var target in new[]
            {
                "_addClassButton", "ClassManagerView(Clone)/_toggleMath", "ClassManagerView(Clone)/Grade2", "ClickableArea",
                "_selectStudentsToClassList/_container/_itemPrefab(Clone)/_toggle#0", "_selectStudentsToClassList/_container/_itemPrefab(Clone)/_toggle#1",
                "_selectStudentsToClassList/_confirmButton", "_tutorial/ProceedButton", "ClickableArea", "_tagManager/lesson/_button",
                "ClickableArea", "_studentList/_container/tutorial-user-1/_toggle", "_createFirstTaskButton", "_createTaskView/_selectLessonButton",
                "_lessonList/_container/_itemPrefab(Clone)/_toggle#0", "ClickableArea", "_homeworkViewPrefab(Clone)/_taskSelectedToggle",
                "_sendTaskButton", "HomeworkManagerView(Clone)/Header/_showSidebarButton",
            })
                Assert.StartsWith("clicked", t.Game.Do("click " + target).Trim());
            // Gives the tutorial's last step time to close on its own.
            t.Game.Do("wait 10");
            Assert.DoesNotContain("TeachersToolScreen/_tutorial/", t.Game.Tree());
            // The finished tutorial stores 1, the same value SignIn sets to skip it.
            Assert.Equal(1, PlayerPrefs.GetInt("TutorialTeacherToolState"));

            // Leaves the tool and reopens it on the same device, to check that the stored state
            // keeps the tutorial from playing a second time.
            t.Game.Do("click TeachersToolScreen/_backButton");
            t.Game.WaitForScene("AccountEntry");
            t.Game.Do("click _accountActionButtons/_teacherToolButton");
            t.Game.WaitForScene("TeacherTool");
            Assert.DoesNotContain("TeachersToolScreen/_tutorial/", t.Game.Tree());
        }

        [Fact]
        public void CreatesAClass()
        {
            // No class is seeded, but the invited student is still offered in the list of pupils
            // to add.
            var t = OpenTool(withClass: false);
            t.Game.Do("click _sidebar/_dashboardButton");
            t.Game.Do("click _addClassButton");
            t.Game.Do("type ClassManagerView(Clone)/_className Клас Б");
            t.Game.Do("click ClassManagerView(Clone)/_toggleMath");
            t.Game.Do("click ClassManagerView(Clone)/Grade1");
            t.Game.Do("click _addKidsButton");
            // The list holds one item, the invited student, so the path needs no index.
            t.Game.Do($"click _selectStudentsList/_container/_itemPrefab(Clone)/_toggle");
            t.Game.Do("click _selectStudentsList/_confirmButton");
            // The click only reports "clicked" when the confirm button is enabled, which needs a
            // name, a subject and a grade.
            Assert.StartsWith("clicked", t.Game.Do("click ClassManagerView(Clone)/_confirmButton").Trim());
            t.Game.Do("wait 1");
            var data = TeacherData(t.Id).ToJsonString(new System.Text.Json.JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
            Assert.Contains("Клас Б", data);
            Assert.Contains(t.StudentId, data);
        }

        [Fact]
        public void StudentsChosenForAClassLeftByBackAreNotAddedToTheNextOne()
        {
            var t = OpenTool(withClass: false);
            t.Game.Do("click _sidebar/_dashboardButton");
            t.Game.Do("click _addClassButton");
            t.Game.Do("click _addKidsButton");
            t.Game.Do("click _selectStudentsList/_container/_itemPrefab(Clone)/_toggle");
            t.Game.Do("click _selectStudentsList/_confirmButton");
            // Leaves the new-class form with one student already chosen. The next form must start
            // empty.
            t.Game.Do("click ClassManagerView(Clone)/_backButton");
            t.Game.Do("click _addClassButton");
            t.Game.Do("type ClassManagerView(Clone)/_className Клас Б");
            t.Game.Do("click ClassManagerView(Clone)/_toggleMath");
            t.Game.Do("click ClassManagerView(Clone)/Grade1");
            // The class is confirmed without opening the student list at all.
            t.Game.Do("click ClassManagerView(Clone)/_confirmButton");
            t.Game.Do("wait 1");
            var classUsers = TeacherData(t.Id)["ClassesAndUsers"].ToJsonString();
            // The teacher is in the class even though nobody chose them, so the tool adds the
            // teacher itself. The student chosen in the abandoned form must not be there.
            Assert.Contains(t.Id, classUsers);
            Assert.DoesNotContain(t.StudentId, classUsers);
        }

        [Fact]
        public void CreateStaysDisabledWithoutNameSubjectOrGrade()
        {
            var t = OpenTool(withClass: false);
            // Left without the closing bracket, so appending "]" matches the enabled button and
            // appending " disabled]" matches the disabled one.
            const string confirm = "ClassManagerView(Clone)/_confirmButton  [button";
            t.Game.Do("click _sidebar/_dashboardButton");
            t.Game.Do("click _addClassButton");
            t.Game.Do("click ClassManagerView(Clone)/_toggleMath");
            t.Game.Do("click ClassManagerView(Clone)/Grade1");
            // A subject and a grade are set but the name is still empty, so the button stays
            // disabled.
            Assert.Contains(confirm + " disabled]", t.Game.Tree());
            t.Game.Do("type ClassManagerView(Clone)/_className Клас В");
            Assert.Contains(confirm + "]", t.Game.Tree());
            // A second click on the chosen grade unselects it.
            t.Game.Do("click ClassManagerView(Clone)/Grade1");
            Assert.Contains(confirm + " disabled]", t.Game.Tree());
            t.Game.Do("click ClassManagerView(Clone)/Grade1");
            // The grade comes back and the subject is toggled off, so the button is disabled
            // again.
            t.Game.Do("click ClassManagerView(Clone)/_toggleMath");
            Assert.Contains(confirm + " disabled]", t.Game.Tree());
        }

        [Fact]
        public void DashboardDrillsIntoALessonAStudentAndAnExercise()
        {
            var t = OpenTool();
            t.Game.Do("click _sidebar/_dashboardButton");
            Assert.Contains("ClassInfoPanel", t.Game.Tree());
            // Opens the first lesson offered on the class's panel.
            t.Game.Do("click " + FirstPath(t.Game.Tree(), "container/buttonPrefab(Clone)/button"));
            Assert.Contains("_tagManager/lesson", t.Game.Tree());
            // Student rows are named by the student's uuid, so the test can pick the seeded one
            // directly.
            t.Game.Do($"click _studentList/_container/{t.StudentId}/_toggle");
            Assert.Contains("_tagManager/student", t.Game.Tree());
            t.Game.Do("click " + FirstPath(t.Game.Tree(), "LessonInfoPanel/_exerciseGrid/", "/_toggle"));
            Assert.Contains("_tagManager/exercise", t.Game.Tree());
            // Closing the lesson filter removes its tag from the header.
            t.Game.Do("click _tagManager/lesson/_button");
            Assert.DoesNotContain("_tagManager/lesson", t.Game.Tree());
        }

        [Fact]
        public void PupilsLessonAndExercisePanelsShowItsMistakeAndCompletion()
        {
            // Filled through the out parameter inside the before callback, so it only holds the
            // pupil's uuid once OpenTool has run.
            var pupil = Guid.Empty;
            var t = OpenTool(before: teacher => {
                // The seed callback is given the new pupil's uuid and adds that pupil to the
                // teacher's class, so the pupil shows in the class's student list.
                var game = GameplayTests.NewPupilInGameworld(out pupil, seed: uuid => Post("api/teacher-tool/ClassesAndUsers", new { uuid = Guid.NewGuid().ToString(), classId = teacher.ClassId, studentId = uuid }));
                game.Do("click HUDView/mapButton");
                game.Do("wait 1");
                game.Do("click math-exercise-count");
                game.Do("wait 2");
                // Gives one wrong answer and then two right ones, waiting 3 s after each for the
                // exercise to move on.
                foreach (var answer in new[] { "incorrect", "correct", "correct" }) { game.Do($"click {answer}Button"); game.Do("wait 3"); }
                game.WaitForScene("GamesPerBuilding");
            });
            t.Game.Do("click _sidebar/_dashboardButton");
            t.Game.Do("click " + FirstPath(t.Game.Tree(), "container/buttonPrefab(Clone)/button"));
            t.Game.Do($"click _studentList/_container/{pupil}/_toggle");
            var tree = t.Game.Tree();
            // The pupil's figures over the lesson in the info panel, each 1.
            Assert.Equal(new[] { "1", "1" }, Values(tree, "LessonInfoPanel/_activity"));
            // The tree read before the click is reused, because the grid is already on screen.
            t.Game.Do("click " + FirstPath(tree, "LessonInfoPanel/_exerciseGrid/math-exercise-count/_toggle"));
            // Interactions, mistakes, finished.
            Assert.Equal(new[] { "2", "1", "Так" }, Values(t.Game.Tree(), "LessonStudentExerciseInfoPanel/_lessonActivity").Take(3));
        }

        [Fact]
        public void PupilsExercisePanelCountsEveryMistakeAndAFirstTryOnlyWithoutOne()
        {
            // Two mistakes and one completed bubble are posted straight to the server for the
            // seeded student's first exercise, without any play.
            var t = OpenTool(before: teacher => {
                // "completed bubble" carries no mistake flag here; the two "mistake" rows are what
                // the panel counts.
                foreach (var param in new[] { "mistake", "mistake", "completed bubble" })
                    Post("api/teacher-tool/UserRates", new { uuid = Guid.NewGuid().ToString(), studentId = teacher.StudentId, lessonId = "g1-b1-l1", exerciseId = "math-exercise-count", param, value = "1" });
            });
            t.Game.Do("click _sidebar/_dashboardButton");
            t.Game.Do("click " + FirstPath(t.Game.Tree(), "container/buttonPrefab(Clone)/button"));
            t.Game.Do($"click _studentList/_container/{t.StudentId}/_toggle");
            t.Game.Do("click " + FirstPath(t.Game.Tree(), "LessonInfoPanel/_exerciseGrid/math-exercise-count/_toggle"));
            // Skip(1) drops the first figure of the exercise row, its interaction count, which no
            // play has produced here.
            var tree = t.Game.Tree();
            // Mistakes, finished, finished first try: on the exercise, then over the lesson.
            Assert.Equal(new[] { "2", "Так", "Ні" }, Values(tree, "LessonStudentExerciseInfoPanel/_lessonActivity").Skip(1));
            // Over the lesson: 2 mistakes in all, 1 of 1 exercise finished, and 0 of 1 finished at
            // the first try, because mistakes were recorded.
            Assert.Equal(new[] { "2", "1/1", "0/1" }, Values(tree, "LessonStudentExerciseInfoPanel/_averageActivity"));
        }

        [Fact]
        public void ASecondTeacherInTheClassCountsAsNoStudentInTheChartOrTheLessonFigures()
        {
            var t = OpenTool(before: teacher => {
                // A second teacher is added to the class, where a naive count would take them for
                // a second student.
                var second = Guid.NewGuid().ToString();
                Post("api/User", new { uuid = second, email = $"t{second.Substring(0, 8)}@example.com", password = "secret12", role = "Teacher", username = "Вчитель" });
                Post("api/teacher-tool/ClassesAndUsers", new { uuid = Guid.NewGuid().ToString(), classId = teacher.ClassId, studentId = second });
                // Done builds one exercise's progress with the given number of completed
                // interactions. For example, Done("math-exercise-count", 2) gives two entries,
                // each with IsCompleted true.
                object Done(string exercise, int interactions) => new { ExerciseId = exercise, Interactions = Enumerable.Repeat(new { IsCompleted = true }, interactions) };
                Post("api/teacher-tool/Progress", new { StudentId = teacher.StudentId, ProgrammeId = "ua-uk-math",
                    Lessons = new[] { new { LessonId = "g1-b1-l1", Exercises = new[] { Done("math-exercise-count", 2), Done("math-exercise-letter", 1) } } } });
                // The completed bubble without any mistake rows makes the first-try figure 1/1.
                Post("api/teacher-tool/UserRates", new { uuid = Guid.NewGuid().ToString(), studentId = teacher.StudentId, lessonId = "g1-b1-l1", exerciseId = "math-exercise-count", param = "completed bubble", value = "1" });
            });
            t.Game.Do("click _sidebar/_dashboardButton");
            t.Game.Do("click " + FirstPath(t.Game.Tree(), "container/buttonPrefab(Clone)/button"));
            // The one student finished the lesson: the chart's point for it.
            Assert.Contains("selectionController/valueLabel  \"100%\"", t.Game.Tree());
            t.Game.Do($"click _studentList/_container/{t.StudentId}/_toggle");
            t.Game.Do("click " + FirstPath(t.Game.Tree(), "LessonInfoPanel/_exerciseGrid/math-exercise-count/_toggle"));
            // No mistakes, and 1 of 1 for both lesson figures, so the second teacher is in neither
            // denominator.
            Assert.Equal(new[] { "0", "1/1", "1/1" }, Values(t.Game.Tree(), "LessonStudentExerciseInfoPanel/_averageActivity"));
        }

        // The stand-in's GetSceneByName gives null for a scene that isn't loaded.
        private static bool ExerciseLoaded() => UnityEngine.SceneManagement.SceneManager.GetSceneByName("Exercise")?.isLoaded == true;

        [Fact]
        public void PreviewsAnExerciseAdditivelyAndReturns()
        {
            // Default seeding is used, but the exercise is played here by the teacher, not by the
            // student.
            var t = OpenTool();
            t.Game.Do("click _sidebar/_dashboardButton");
            t.Game.Do("click " + FirstPath(t.Game.Tree(), "container/buttonPrefab(Clone)/button"));
            t.Game.Do("click " + FirstPath(t.Game.Tree(), "LessonInfoPanel/_exerciseGrid/", "/_toggle"));
            t.Game.Do("click LessonExerciseInfoPanel/_playExerciseButton");
            t.Game.Do("wait 2");
            // The exercise is loaded on top of the tool, so the active scene stays TeacherTool.
            Assert.Equal("scene: TeacherTool", t.Game.Do("scene").Trim());
            Assert.True(ExerciseLoaded());
            // The first question of the exercise under preview.
            Assert.Contains("questionText  \"2 + 1 = 3?\"", t.Game.Tree());

            t.Game.Do("click correctButton");
            t.Game.Do("wait 3");
            t.Game.Do("click correctButton");
            // Polls for up to 15 s until the preview unloads after its last answer.
            for (var i = 0; i < 15 && ExerciseLoaded(); i++) t.Game.Do("wait 1");
            Assert.False(ExerciseLoaded());
            Assert.Equal("scene: TeacherTool", t.Game.Do("scene").Trim());
            Assert.DoesNotContain("SampleInteractionView", t.Game.Tree());
            // The global fade loader must be hidden again after the preview, or it would remain
            // over the tool's pages.
            var loader = Zenject.ProjectContext.Instance.Container.ResolveId<Syvovo.ScreenTransition.FadeLoaderView>(LoaderInstances.GlobalLoader);
            Assert.Equal(Syvovo.ScreenTransition.FadeLoaderState.Hidden, loader.State);
            t.Game.Do("click _tagManager/lesson/_button");
            Assert.DoesNotContain("_tagManager/lesson", t.Game.Tree());
        }

        [Fact]
        public void AddsAndRemovesInvitedStudents()
        {
            var t = OpenTool();
            // Removes the seeded student from the class, checks that the server lost them, and
            // opens the add-students list. It is used twice below.
            void RemoveAndOpenAddStudents()
            {
                t.Game.Do("click StudentManagerView(Clone)/_deleteStudentsFromClassButton");
                t.Game.Do("click _itemsContainer/_listItemPrefab(Clone)/_deleteStudent");
                t.Game.Do("click _deleteConfirmButton");
                t.Game.Do("wait 1");
                Assert.DoesNotContain(t.StudentId, TeacherData(t.Id)["ClassesAndUsers"].ToJsonString());
                t.Game.Do("click _cancelDeleteMode");
                t.Game.Do("click _addStudentsToClassButton");
            }
            t.Game.Do("click _sidebar/_studentManagerButton");
            RemoveAndOpenAddStudents();
            // Adds the student back from the invitations list.
            t.Game.Do("click _selectStudentsToClassList/_container/_itemPrefab(Clone)/_toggle");
            t.Game.Do("click _selectStudentsToClassList/_confirmButton");
            t.Game.Do("wait 1");
            Assert.Contains(t.StudentId, TeacherData(t.Id)["ClassesAndUsers"].ToJsonString());
            Assert.Contains("Оля", t.Game.Tree());
            // The accepted invitation is deleted: not on the server, not offered again.
            Assert.Empty(TeacherData(t.Id)["TeacherInvites"].AsArray());
            RemoveAndOpenAddStudents();
            // The second time round the list is empty, because the invitation was spent by the
            // first add.
            Assert.DoesNotContain("_selectStudentsToClassList/_container/_itemPrefab(Clone)", t.Game.Tree());
        }

        [Fact]
        public void CreatesSendsAndDeletesAHomeworkTask()
        {
            var t = OpenTool();
            t.Game.Do("click _sidebar/_homeworkManagerButton");
            t.Game.Do("click _createFirstTaskButton");
            // A new task is named with its number.
            Assert.Contains("_createTaskView/_inputTaskName  [input \"Завдання 1\"]", t.Game.Tree());
            // From today to a week on, clicked on the picker (turning to the next month when the week ends there).
            var end = DateTime.Today.AddDays(7);
            // Day buttons are named by their day of the month.
            t.Game.Do($"click _dateRange/Days/{DateTime.Today.Day}");
            // The picker only turns the page when today+7 falls in the next month, e.g. from the
            // 28th of a 30-day month to the 5th.
            if (end.Month != DateTime.Today.Month) t.Game.Do("click _dateRange/NextMonth");
            t.Game.Do($"click _dateRange/Days/{end.Day}");
            t.Game.Do("click _lessonList/_container/_itemPrefab(Clone)/_toggle");
            t.Game.Do("click _lessonList/_confirmButton");
            Assert.StartsWith("clicked", t.Game.Do("click _createTaskView/_confirmButton").Trim());
            t.Game.Do("wait 1");
            // One task exists on the server after the confirm.
            Assert.Single(TeacherData(t.Id)["Homework"].AsArray());

            t.Game.Do("click _homeworkViewPrefab(Clone)/_taskSelectedToggle");
            t.Game.Do("click _sendTaskButton");
            t.Game.Do("wait 1");
            // Sending marks the stored task as sent.
            Assert.True(TeacherData(t.Id)["Homework"][0]["isSent"].GetValue<bool>());
            t.Game.Do("click _createTaskButton");
            Assert.Contains("_createTaskView/_inputTaskName  [input \"Завдання 2\"]", t.Game.Tree());

            // The pupil signs in on a new device of their own. The sent homework shows as a button
            // on the pupil's HUD.
            var pupil = new GameHarness().Start();
            pupil.LogInToProgrammeScreen(StudentEmail(t));
            pupil.Do("click ProgrammeButtonPrefab(Clone)/programmeButton#0");
            pupil.WaitForScene("GameworldMath");
            Assert.Contains("HUDView/homeworkButton", pupil.Tree());

            // The harness made for the pupil replaced the running game, so the teacher signs in
            // again on a new device before deleting the task.
            SignIn(t);
            t.Game.Do("click _sidebar/_homeworkManagerButton");
            t.Game.Do("click _enableDeleteModeButton");
            t.Game.Do("click _homeworkViewPrefab(Clone)/_taskSelectedToggle");
            t.Game.Do("click _showDeleteConfirmationButton");
            t.Game.Do("click _confirmDeleteTasksButton");
            t.Game.Do("wait 1");
            // Deleting in delete mode removes the task from the server too.
            Assert.Empty(TeacherData(t.Id)["Homework"].AsArray());
        }

        [Fact]
        public void DeletesAClass()
        {
            var t = OpenTool();
            t.Game.Do("click _sidebar/_dashboardButton");
            // The class is deleted from the header's dropdown, whose first option belongs to the
            // only class.
            t.Game.Do("click DashboardView(Clone)/Header/_dropdown");
            t.Game.Do("click Options/Option0/_deleteClassButton");
            t.Game.Do("wait 1");
            Assert.Empty(TeacherData(t.Id)["Classes"].AsArray());
            // With no class left, the dashboard shows its empty view.
            Assert.Contains("_emptyClassListView", t.Game.Tree());
        }
    }
}
