using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.ChooseContext;
using MelvoRio.CantWaitToLearn.ChooseContext.Controller;
using MelvoRio.CantWaitToLearn.Classroom;
using MelvoRio.CantWaitToLearn.ExperienceApi.Controller;
using MelvoRio.CantWaitToLearn.ExperienceApi.Events;
using MelvoRio.CantWaitToLearn.Network.Events;
using MelvoRio.CantWaitToLearn.PlaySession.Controller;
using MelvoRio.CantWaitToLearn.PlaySession.Events;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.RemoteConfiguration;
using MelvoRio.CantWaitToLearn.User.Controllers;
using MelvoRio.CantWaitToLearn.User.Events;
using MelvoRio.CantWaitToLearn.User.Models;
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
    /// Classroom mode, Google sign-in, play sessions, online status and xAPI. The services are driven
    /// through the project context on an empty scene (start-up is covered elsewhere); Google Classroom is
    /// the server stand-in's; blob storage is never called.
    /// </summary>
    public class ClassroomTests
    {
        private const string EmptyScene = "ClassroomTestScene";
        private static readonly HttpClient Http = new HttpClient();

        [Fact]
        public void GoogleSignInOfAKnownEmailEntersTheAccount()
        {
            var email = $"known-{Guid.NewGuid():N}@example.com";
            var uuid = Guid.NewGuid().ToString();
            Assert.True(BackendFixture.Post("api/User/", new { uuid, email, password = "secret1", role = "Student", username = "Марта", code = "66666" }).IsSuccessStatusCode);
            Assert.True(BackendFixture.Post("api/Profile/", new { uuid, agreement = "true", name = "Марта", age = 9, gender = "Female", avatarId = "avatar-1", enrollments = "[{\"ProgrammeId\":\"ua-uk-math\",\"StartingGrade\":1}]" }).IsSuccessStatusCode);
            try
            {
                var game = new GameHarness().Start();
                Cdm.Authentication.GoogleSignInStandIn.NextEmail = email;
                game.Do("click _registerWidgetView/SignInWithGoogleButton");
                game.AcceptDownload();
                game.Do("wait 2");
                Assert.Equal("scene: AccountEntry", game.Do("scene").Trim());
            }
            finally
            {
                Cdm.Authentication.GoogleSignInStandIn.Reset();
            }
        }

        [Fact]
        public void ClassroomModeListsTheSignedInTeachersCoursesAndStudents()
        {
            var course = $"course-{Guid.NewGuid():N}";
            Assert.True(BackendFixture.Post("classroom/v1/courses", new { id = course, name = "3-Б", ownerId = "me", courseState = "ACTIVE" }).IsSuccessStatusCode);
            Assert.True(BackendFixture.Post("classroom/v1/courses", new { id = course + "-pupil", name = "Гурток", courseState = "ACTIVE" }).IsSuccessStatusCode);
            Assert.True(BackendFixture.Post($"classroom/v1/courses/{course}/students", new { courseId = course, userId = "41", profile = new { id = "41", name = new { fullName = "Оля Коваль" }, emailAddress = "olia@example.com" } }).IsSuccessStatusCode);
            var game = new GameHarness().Start();
            Run(() => UnityEngine.Object.FindObjectOfType<ChooseContextController>().StartSchoolFlow());
            game.WaitForScene("ClassroomLogin");
            var container = ProjectContext.Instance.Container;
            var classes = container.Resolve<ClassDataProvider>();
            // No Google user yet: nothing is read, and the empty list isn't kept.
            Assert.Empty(Run(() => classes.GetAllCourseData()));
            try
            {
                Cdm.Authentication.GoogleSignInStandIn.NextEmail = "teacher@example.com";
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
            var student = Assert.Single(Run(() => classes.GetStudentsDataByClass(course)));
            Assert.Equal(("41", "Оля Коваль", "olia@example.com"), (student.Id, student.Name, student.EmailAddress));
        }

        [Fact]
        public void ClassStartingGradeIsAppliedToANewPlayer()
        {
            StartEmpty(out var container, out var programme);
            var classes = container.Resolve<ClassDataProvider>();
            classes.Initialize(GameContextMode.Local);
            var player = Guid.NewGuid();

            var course = Run(async () => (await classes.GetAllCourseData()).Single());
            var alverixClass = Run(() => classes.InitializeALVERIXClassFromCourse(course, new ProgrammeStartingGrade { ProgrammeId = programme.Id, StartingGrade = 3 }));
            Run(() => classes.SetCurrentClass(player, alverixClass));

            Assert.Same(alverixClass, classes.CurrentClass);
            var progress = Run(async () => await (await container.Resolve<ProgressProvider>().GetProgressForProgramme(programme)).GetProgressForUser(player));
            Assert.Equal(3, progress.PlayerGrade.Value);
        }

        [Fact]
        public void PlaySessionAddsPlayTimeWithoutTheTimeInTheBackground()
        {
            var game = StartEmpty(out var container, out var programme);
            var profile = SavedProfile(container, consent: false);
            var progress = Run(async () => await (await container.Resolve<ProgressProvider>().GetProgressForProgramme(programme)).GetProgressForUser(profile.PlayerGuid.Value));
            Run(() => container.Resolve<PlaySessionController>().Initialize());
            var events = container.Resolve<IEventDispatcher>();
            TimeSpan? added = null;
            events.AddEventListener<UserTotalPlaytimeChangedEvent>(e => added = e.NewPlaytime - e.OldPlaytime);

            events.DispatchEvent(new StartPlaySessionEvent { At = DateTime.Now, UserProfileData = profile, UserProgressData = progress, ProgrammeId = programme.Id });
            Thread.Sleep(300);
            SetFocus(false);
            Thread.Sleep(1000);
            SetFocus(true);
            Thread.Sleep(300);
            events.DispatchEvent(new EndPlaySessionEvent { At = DateTime.Now });
            game.Do("wait 1");

            Assert.NotNull(added);
            Assert.InRange(added.Value.TotalMilliseconds, 550, 1100);
            Assert.Equal(added.Value, progress.TotalPlaytime.Value);
        }

        [Fact]
        public void GoingOfflineAndBackRaisesTheConnectionEvents()
        {
            var game = StartEmpty(out var container, out _);
            var events = container.Resolve<IEventDispatcher>();
            int lost = 0, restored = 0;
            events.AddEventListener<ConnectionLostEvent>(_ => lost++);
            events.AddEventListener<ConnectionRestoredEvent>(_ => restored++);
            try
            {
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
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            }
        }

        [Fact]
        public void LessonAndGradeStatementsReachTheServer()
        {
            var game = StartEmpty(out var container, out var programme);
            var profile = SavedProfile(container, consent: true);
            Run(async () => await container.Resolve<IUserAuthService>().Login(profile.PlayerGuid.Value));
            Run(() => container.Resolve<IExperienceApiService>().Initialize());
            var events = container.Resolve<IEventDispatcher>();
            var before = Backend.BackendServer.ExperienceApiRecords.Count;

            events.DispatchEvent(new UserGradeChangedEvent { PlayerGuid = profile.PlayerGuid.Value, Programme = programme, GradeNumber = 2 });
            events.DispatchEvent(new LearnerStartedLessonEvent { LessonId = "lesson-7", LessonType = "Exercise", BuildingId = "building-1", GradeId = "grade-2" });
            for (var i = 0; i < 10 && Backend.BackendServer.ExperienceApiRecords.Count < before + 2; i++) game.Do("wait 1");

            var statements = Backend.BackendServer.ExperienceApiRecords.Skip(before)
                .Where(r => (string)r["resource"] == "statements").Select(r => (string)r["body"]).ToList();
            Assert.Equal(2, statements.Count);
            Assert.All(statements, s => Assert.Contains(profile.PlayerGuid.Value.ToString(), s));
            Assert.Contains(statements, s => s.Contains("/grades/grade-2\"") && s.Contains("verbs/attempted"));
            Assert.Contains(statements, s => s.Contains("/lessons/lesson-7\"") && s.Contains(programme.Id));
        }

        // ---- helpers ----

        /// <summary>An empty scene under the game's project context, with one programme whose xAPI store is the server stand-in.</summary>
        private static GameHarness StartEmpty(out DiContainer container, out Programme programme)
        {
            SceneManager.RegisterScene(EmptyScene, () => MelvoRio.CantWaitToLearn.App.SceneCatalogue.Context());
            var game = new GameHarness().Start(EmptyScene);
            container = ProjectContext.Instance.Container;
            programme = new Programme
            {
                Id = "ua-uk-math", Label = "Математика", Course = "math", Gameworld = "GameworldMath", UserProgressDataPostfix = "math",
                ExperienceApiConfig = new ALVERIXRemoteConfig.RemoteExperienceApiStoreConfig { Endpoint = BackendFixture.Url + "/xapi/" },
            };
            var library = container.Resolve<ProgrammeLibrary>();
            library.AddProgrammes(programme);
            library.SetCurrentProgramme(programme);
            game.Do("wait 1");
            return game;
        }

        private static UserProfileData SavedProfile(DiContainer container, bool consent)
        {
            var profile = new UserProfileData();
            profile.PlayerName.Value = "Тарас";
            profile.PlayerMail.Value = $"pupil-{Guid.NewGuid():N}@example.com";
            profile.PlayerConsentPrefs.Value = consent;
            profile.Enrollments.Value.Add(new ProgrammeEnrollment { ProgrammeId = "ua-uk-math", StartingGrade = 1 });
            var users = container.Resolve<IUserDataProvider>();
            Run(async () => { await users.Initialize(); await users.SaveUserProfile(profile.PlayerGuid.Value, profile); });
            return profile;
        }

        /// <summary>The app going to the background (false) and back (true), as Unity raises Application.focusChanged.</summary>
        private static void SetFocus(bool focus)
        {
            var handler = (Action<bool>)typeof(Application).GetField("focusChanged", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            handler?.Invoke(focus);
        }

    }
}
