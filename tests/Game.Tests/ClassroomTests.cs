/*
 * Drives the signed-in and classroom parts of the game through GameHarness against the server from
 * BackendFixture, whose records some tests write with BackendFixture.Post before the game starts.
 * Two kinds of setup are used: StartEmpty resolves services straight from the project context
 * container on an empty scene, and PupilInGameworld walks a new pupil through registration into
 * the maths game world, with StartFirstLesson going one step further into an exercise. Static
 * state that the tests change (GoogleSignInStandIn.NextEmail, Application.internetReachability) is
 * put back in finally blocks so that later tests don't see it. The static HttpClient reads the
 * xAPI statements straight from the server.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.ChooseContext;
using MelvoRio.CantWaitToLearn.ChooseContext.Controller;
using MelvoRio.CantWaitToLearn.Classroom;
using MelvoRio.CantWaitToLearn.Network.Events;
using MelvoRio.CantWaitToLearn.PlaySession.Events;
using MelvoRio.CantWaitToLearn.PlaySession.Model;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.RemoteConfiguration;
using MelvoRio.CantWaitToLearn.User.Controllers;
using MelvoRio.CantWaitToLearn.User.Providers;
using MelvoRio.CantWaitToLearn.User.Services;
using Syvovo.Events;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

using static Game.Tests.GameHarness;

namespace Game.Tests
{
    /// <summary>
    /// Classroom mode, Google sign-in, play sessions, online status and xAPI. Play time and the xAPI
    /// statements are played by new pupils from the start; the other services are driven through the
    /// project context on an empty scene; Google Classroom is the server stand-in's; blob storage is never called.
    /// </summary>
    public class ClassroomTests
    {
        /// <summary>
        /// Registered in StartEmpty with a factory built from SceneCatalogue.Context(), so a test
        /// can start on a scene that holds nothing but the game's context.
        /// </summary>
        private const string EmptyScene = "ClassroomTestScene";
        /// <summary>
        /// Shared by the tests in this class, and only used to read the server's /xapi/statements
        /// list.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient();

        /// <summary>
        /// The account and its profile are written on the server before the game starts, so the
        /// device has to find them by email alone. The random email keeps each run's account apart
        /// from earlier ones.
        /// </summary>
        [Fact]
        public void GoogleSignInOfAKnownEmailEntersTheAccount()
        {
            var email = $"known-{Guid.NewGuid():N}@example.com";
            var uuid = Guid.NewGuid().ToString();
            Assert.True(BackendFixture.Post("api/User/", new { uuid, email, password = "secret1", role = "Student", username = "Марта", code = "66666" }).IsSuccessStatusCode);
            // The enrollments field is a JSON string, not a nested object. It enrols the profile
            // in ua-uk-math at starting grade 1, which is the programme whose content
            // AcceptDownload then accepts.
            Assert.True(BackendFixture.Post("api/Profile/", new { uuid, agreement = "true", name = "Марта", age = 9, gender = "Female", avatarId = "avatar-1", enrollments = "[{\"ProgrammeId\":\"ua-uk-math\",\"StartingGrade\":1}]" }).IsSuccessStatusCode);
            try
            {
                var game = new GameHarness().Start();
                // Set before the click, so that the Google sign-in the button starts returns this
                // email rather than a new one.
                Cdm.Authentication.GoogleSignInStandIn.NextEmail = email;
                game.Do("click _registerWidgetView/SignInWithGoogleButton");
                game.AcceptDownload();
                game.Do("wait 2");
                // Reaching AccountEntry, and not registration, shows that the game matched the
                // email to the account written above.
                Assert.Equal("scene: AccountEntry", game.Do("scene").Trim());
            }
            finally
            {
                // NextEmail is static, so without this reset a later test's Google sign-in would
                // return this test's email.
                Cdm.Authentication.GoogleSignInStandIn.Reset();
            }
        }

        /// <summary>
        /// One course has ownerId "me" and one has no owner. The assertions at the end expect the
        /// teacher list to keep only the first course, while the full list keeps both.
        /// </summary>
        [Fact]
        public void ClassroomModeListsTheSignedInTeachersCoursesAndStudents()
        {
            var course = $"course-{Guid.NewGuid():N}";
            Assert.True(BackendFixture.Post("classroom/v1/courses", new { id = course, name = "3-Б", ownerId = "me", courseState = "ACTIVE" }).IsSuccessStatusCode);
            Assert.True(BackendFixture.Post("classroom/v1/courses", new { id = course + "-pupil", name = "Гурток", courseState = "ACTIVE" }).IsSuccessStatusCode);
            Assert.True(BackendFixture.Post($"classroom/v1/courses/{course}/students", new { courseId = course, userId = "41", profile = new { id = "41", name = new { fullName = "Оля Коваль" }, emailAddress = "olia@example.com" } }).IsSuccessStatusCode);
            var game = new GameHarness().Start();
            // This opens the school flow, and the test waits for the ClassroomLogin scene before
            // it resolves ClassDataProvider.
            Run(() => UnityEngine.Object.FindObjectOfType<ChooseContextController>().StartSchoolFlow());
            game.WaitForScene("ClassroomLogin");
            var container = ProjectContext.Instance.Container;
            var classes = container.Resolve<ClassDataProvider>();
            // No Google user yet: nothing is read, and the empty list isn't kept.
            Assert.Empty(Run(() => classes.GetAllCourseData()));
            try
            {
                Cdm.Authentication.GoogleSignInStandIn.NextEmail = "teacher@example.com";
                // Authentication has to return a result here. Because the earlier empty read
                // wasn't kept, the next GetAllCourseData goes back to the server.
                Assert.NotNull(Run(() => container.Resolve<MelvoRio.CantWaitToLearn.Authentication.AbstractGoogleAuthenticationController>().Authenticate()));
            }
            finally
            {
                Cdm.Authentication.GoogleSignInStandIn.Reset();
            }

            var all = Run(() => classes.GetAllCourseData()).Select(c => c.Id).ToList();
            Assert.Contains(course, all);
            Assert.Contains(course + "-pupil", all);
            var taught = Run(() => classes.GetAllTeacherCourseData()).Select(c => c.Id).ToList();
            Assert.Contains(course, taught);
            Assert.DoesNotContain(course + "-pupil", taught);
            // Exactly one student was posted for the course, so Assert.Single fails on none and
            // also on duplicates.
            var student = Assert.Single(Run(() => classes.GetStudentsDataByClass(course)));
            Assert.Equal(("41", "Оля Коваль", "olia@example.com"), (student.Id, student.Name, student.EmailAddress));
        }

        /// <summary>
        /// In Local mode the course comes from the game's local data, not from the server. Making a
        /// class with starting grade 3 and setting it as the class of a fresh player guid has to
        /// write grade 3 into that player's progress for the programme.
        /// </summary>
        [Fact]
        public void ClassStartingGradeIsAppliedToANewPlayer()
        {
            StartEmpty(out var container, out var programme);
            var classes = container.Resolve<ClassDataProvider>();
            classes.Initialize(GameContextMode.Local);
            var player = Guid.NewGuid();

            // Single() requires the local mode to offer exactly one course, and throws if it
            // offers none or several.
            var course = Run(async () => (await classes.GetAllCourseData()).Single());
            var alverixClass = Run(() => classes.InitializeALVERIXClassFromCourse(course, new ProgrammeStartingGrade { ProgrammeId = programme.Id, StartingGrade = 3 }));
            Run(() => classes.SetCurrentClass(player, alverixClass));

            Assert.Same(alverixClass, classes.CurrentClass);
            // Two awaits are needed: the first gets the programme's progress holder, and the
            // second gets the player's entry from it.
            var progress = Run(async () => await (await container.Resolve<ProgressProvider>().GetProgressForProgramme(programme)).GetProgressForUser(player));
            Assert.Equal(3, progress.PlayerGrade.Value);
        }

        [Fact]
        public void PlayingAndLeavingTheGameworldAddsThePlayTimeWithoutTheTimeInTheBackground()
        {
            // The pupil agrees to data collection and ends up in the maths game world. The pupil's
            // id isn't needed here.
            var game = PupilInGameworld(agree: true, out _);
            var entered = DateTime.Now;
            var progress = Resolve<IUserService>().Progress;
            // 59 s played before: a session of a second or more makes it a minute on the profile.
            progress.TotalPlaytime.Value = TimeSpan.FromSeconds(59);
            PlaySessionModel session = null;
            // The listener keeps the model of the last session that ended. It stays null, and the
            // final assertions throw, if no session ends.
            Resolve<IEventDispatcher>().AddEventListener<PlaySessionEndedEvent>(e => session = e.PlaySessionModel);

            game.Do("click HUDView/mapButton");
            game.Do("click math-exercise-count");
            game.Do("wait 2");
            // Going to the background and coming back 2 s later is what the session must count as
            // suspended time, and it must leave that time out of the play time.
            SetFocus(false);
            Thread.Sleep(2000);
            SetFocus(true);
            // The loop answers at most three times and stops as soon as the exercise scene is
            // left, so an exercise of fewer steps doesn't click on the game world.
            for (var i = 0; i < 3 && game.Do("scene").Trim() == "scene: Exercise"; i++) { game.Do("click correctButton"); game.Do("wait 3"); }
            game.WaitForScene("GameworldMath");
            // This pause keeps the session at a second or more even if the exercise ends quickly,
            // which is what the minute on the profile depends on.
            Thread.Sleep(1000);
            // Taken before the caregiver click, so a session that ends on that click has End at or
            // after this time.
            var left = DateTime.Now;
            game.Do("click HUDView/caregiverButton");
            game.WaitForScene("UserProfile");

            // Both values are compared at once. The profile's total must be exactly the 59 s set
            // earlier plus the session's Duration, so the time spent in the background can't have
            // been added twice.
            Assert.Equal(("ua-uk-math", progress.TotalPlaytime.Value), (session.ProgrammeId, TimeSpan.FromSeconds(59) + session.Duration));
            // The session ran from the game world's opening to the caregiver button, less the 2 s in the background.
            Assert.True(session.Start <= entered && session.End >= left, $"{session.Start:O} - {session.End:O}");
            Assert.True(session.TimeThatSessionWasSuspended >= TimeSpan.FromSeconds(2), session.TimeThatSessionWasSuspended.ToString());
            // 59 s plus a session of at least 1 s makes at least 60 s, which the UserProfile scene
            // shows as 1 minute.
            Assert.Contains("\"0 днів 0 годин 1 хвилин\"", game.Tree());
        }

        [Fact]
        public void GoingOfflineAndBackRaisesTheConnectionEvents()
        {
            // Only the container is needed. The listeners count each event so that a duplicate
            // raise also fails the test.
            var game = StartEmpty(out var container, out _);
            var events = container.Resolve<IEventDispatcher>();
            int lost = 0, restored = 0;
            events.AddEventListener<ConnectionLostEvent>(_ => lost++);
            events.AddEventListener<ConnectionRestoredEvent>(_ => restored++);
            try
            {
                // The waits give the game frames to notice the change in reachability before the
                // counts are checked. Going offline must raise exactly one lost event and no
                // restored event.
                game.Do("wait 2");
                Application.internetReachability = NetworkReachability.NotReachable;
                game.Do("wait 2");
                Assert.Equal((1, 0), (lost, restored));
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
                game.Do("wait 2");
                Assert.Equal((1, 1), (lost, restored));
            }
            finally
            {
                // internetReachability is static Application state. If it isn't restored, a failed
                // assertion would leave every later test offline.
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            }
        }

        [Fact]
        public void OnlyAPupilWhoAgreedHasItsLessonStartedStatementListedByTheServer()
        {
            // The pupil who declined goes first, so their statement, if one were sent at all, has
            // had the whole second setup plus the polling to reach the server.
            var declined = StartFirstLesson(agree: false, out _);
            var agreed = StartFirstLesson(agree: true, out var game);
            // Each call reads the full statement list from the server again and parses out its
            // "statements" array.
            JsonArray Statements() => (JsonArray)JsonNode.Parse(Http.GetStringAsync(BackendFixture.Url + "/xapi/statements").Result)["statements"];
            // Statements can reach the server after the lesson has started, so the test waits up
            // to 10 times for the pupil who agreed to show up.
            for (var i = 0; i < 10 && !Statements().ToJsonString().Contains(agreed.ToString()); i++) game.Do("wait 1");

            var statements = Statements().Select(st => st.ToJsonString()).ToList();
            Assert.DoesNotContain(statements, st => st.Contains(declined.ToString()));
            // The statement has to name the agreed pupil, use the attempted verb, and end its
            // object id at lesson g1-b1-l1. The closing quote in the match stops a longer lesson
            // id from matching.
            Assert.Contains(statements, st => st.Contains(agreed.ToString()) && st.Contains("verbs/attempted") && st.Contains("/programmes/ua-uk-math/grades/grade-1/buildings/math-grade-1-building-1/lessons/g1-b1-l1\""));
        }

        // ---- helpers ----

        /// <summary>An empty scene under the game's project context, with one programme whose xAPI store is the server stand-in.</summary>
        private static GameHarness StartEmpty(out DiContainer container, out Programme programme)
        {
            // The factory runs when the harness loads the scene, so the scene has to be registered
            // before Start.
            SceneManager.RegisterScene(EmptyScene, () => MelvoRio.CantWaitToLearn.App.SceneCatalogue.Context());
            var game = new GameHarness().Start(EmptyScene);
            container = ProjectContext.Instance.Container;
            // The endpoint sends this programme's xAPI statements to the test server, with a
            // trailing slash after /xapi.
            programme = new Programme
            {
                Id = "ua-uk-math", Label = "Математика", Course = "math", Gameworld = "GameworldMath", UserProgressDataPostfix = "math",
                ExperienceApiConfig = new ALVERIXRemoteConfig.RemoteExperienceApiStoreConfig { Endpoint = BackendFixture.Url + "/xapi/" },
            };
            var library = container.Resolve<ProgrammeLibrary>();
            // Adding the programme before making it current lets the library find it by id.
            library.AddProgrammes(programme);
            library.SetCurrentProgramme(programme);
            // One wait lets the services react to the new current programme before the caller uses
            // them.
            game.Do("wait 1");
            return game;
        }

        /// <summary>A pupil registered on a new device (agreeing to the data collection or not) who chooses maths and is in its game world.</summary>
        private static GameHarness PupilInGameworld(bool agree, out Guid id)
        {
            // Each call starts a fresh game and registers a new random email, so every call gives
            // a different pupil.
            var game = new GameHarness().Start();
            game.RegisterStudent($"pupil-{Guid.NewGuid():N}@example.com", agree);
            game.WaitForScene("Programme");
            // #0 selects the first programme button. The AcceptDownload that follows accepts the
            // content download that choosing the programme asks for.
            game.Do("click ProgrammeButtonPrefab(Clone)/programmeButton#0");
            game.AcceptDownload();
            game.WaitForScene("GameworldMath");
            // Read after the game world has opened, from the user service of the game that was
            // just started.
            id = Resolve<IUserService>().Profile.PlayerGuid.Value;
            return game;
        }

        /// <summary>A new pupil who starts the first lesson of maths on its map; returns the pupil's id.</summary>
        private static Guid StartFirstLesson(bool agree, out GameHarness game)
        {
            // The map button and the exercise click are the same steps the play time test uses to
            // start math-exercise-count.
            game = PupilInGameworld(agree, out var id);
            game.Do("click HUDView/mapButton");
            game.Do("click math-exercise-count");
            game.Do("wait 2");
            return id;
        }

        /// <summary>The app going to the background (false) and back (true), as Unity raises Application.focusChanged.</summary>
        private static void SetFocus(bool focus)
        {
            // Reads Application's private static focusChanged delegate and calls it with the new
            // focus, the same way the engine reports a focus change. If nothing is subscribed, the
            // delegate is null and nothing happens.
            var handler = (Action<bool>)typeof(Application).GetField("focusChanged", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            handler?.Invoke(focus);
        }

    }
}
