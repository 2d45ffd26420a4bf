/*
 * Tests for user profiles, log-in, account removal, duplicate-email refusal and progress packing,
 * run through services resolved from a running game harness. Results are checked against the
 * harness's playerprefs.json and, over plain HTTP, against the backend fixture. Most tests begin
 * with Start and create accounts through CreateStudent. A restart is the scene started again on
 * the same harness, followed by whatever Start would redo, so later reads must come from what was
 * persisted. Resolve and Run come from GameHarness through the static using.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using _UkraineMath.Scripts.StudentRegistration.Model;
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.App;
using MelvoRio.CantWaitToLearn.Content;
using MelvoRio.CantWaitToLearn.Helper;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.RemoteContent;
using MelvoRio.CantWaitToLearn.User.Controllers;
using MelvoRio.CantWaitToLearn.User.Models;
using MelvoRio.CantWaitToLearn.User.Providers;
using MelvoRio.CantWaitToLearn.User.Services;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

using static Game.Tests.GameHarness;

namespace Game.Tests
{
    /// <summary>
    /// Profiles, log-in and progress through the project's own services, resolved from the project
    /// context that the game's installers build, against the server stand-in.
    /// </summary>
    public class UserTests
    {
        /// <summary>
        /// The same id is used to register the programme, enrol students, locate the curriculum and
        /// key progress, so every use must agree.
        /// </summary>
        private const string ProgrammeId = "ua-uk-math";
        /// <summary>
        /// Shared by all tests and used only by Get, which asks the backend fixture directly
        /// instead of going through the game's services.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient();

        [Fact]
        public void ProfileCreatedByUserManagementIsStoredAndReadBackAfterRestart()
        {
            var game = Start();
            var id = CreateStudent("Марійка", NewEmail());
            // The name must be found in the file on disk, not only in memory, for the read-back
            // after the restart to mean anything.
            Assert.Contains("Марійка", File.ReadAllText(Path.Combine(game.DataDir, "playerprefs.json")));

            game.Player.Start("UsersTest");
            var dataProvider = Resolve<IUserDataProvider>();
            // Initialize is called again after the restart before the lookup, as Start does on
            // first start.
            Run(() => dataProvider.Initialize());
            Assert.Equal("Марійка", dataProvider.GetUserProfileByPlayerGuid(id).PlayerName.Value);
        }

        [Fact]
        public void LoggingInByGuidSetsTheSignedInProfile()
        {
            Start();
            var id = CreateStudent("Тарас", NewEmail());
            // Log-in takes only the guid; no password is given.
            Run(() => Resolve<IUserAuthService>().Login(id));
            var userService = Resolve<IUserService>();
            Assert.True(userService.Authenticated);
            Assert.Equal(id, userService.Profile.PlayerGuid.Value);
        }

        [Fact]
        public void RemovingAnAccountRemovesItLocallyAndOnTheServer()
        {
            var game = Start();
            var id = CreateStudent("Остап", NewEmail());
            // This establishes that the server holds the account, so the NotFound at the end shows
            // the removal.
            Assert.Equal(HttpStatusCode.OK, Get($"api/User/{id}"));

            // The returned flag must be true; the provider, the file and the server are then
            // checked in turn.
            Assert.True(Run(() => Resolve<IUserService>().RemoveUserAccount(id)));
            Assert.Null(Resolve<IUserDataProvider>().GetUserProfileByPlayerGuid(id));
            Assert.DoesNotContain("Остап", File.ReadAllText(Path.Combine(game.DataDir, "playerprefs.json")));
            Assert.Equal(HttpStatusCode.NotFound, Get($"api/User/{id}"));
        }

        [Fact]
        public void DuplicateEmailIsRefused()
        {
            // The address is made before the first Start so that both harnesses use the same one.
            var email = NewEmail();
            Start();
            CreateStudent("Ганна", email);

            Start();
            Assert.False(Run(() => Resolve<IUserManagementService>().IsEmailValid(email)));
            Assert.ThrowsAny<Exception>(() => CreateStudent("Ганна", email));
            Assert.Empty(Run(() => Resolve<IUserDataProvider>().GetAllProfiles().AsUniTask()));
        }

        [Fact]
        public void ProgressPacksToCompressedProgressAndBack()
        {
            var game = Start();
            var programme = Resolve<ProgrammeLibrary>().GetProgrammeById(ProgrammeId);
            // The curriculum supplies the exercise ids ex-1, ex-2 and assessment-1 that the
            // progress below refers to.
            WriteCurriculum(game);
            var progress = new UserProgressData();
            Run(() => Resolve<PopulateProgressDataCommand.Factory>().Create().Execute(progress, programme));
            progress.PlayerGrade.Value = 1;
            progress.GetExerciseProgress("ex-1").IsCompleted = true;
            progress.GetExerciseProgress("assessment-1").mistakesMade = 3;

            var translator = Resolve<CompressedUserProgressTranslator>();
            var guid = Guid.NewGuid();
            // Packing goes through a JSON string, so the compressed form must survive
            // serialisation as well as translation.
            var packed = JsonConvert.SerializeObject(translator.GetCompressedUserProgress(guid, progress, ProgrammeId));
            var restored = new UserProgressData();
            translator.PopulateUserProgressData(restored, JsonConvert.DeserializeObject<CompressedUserProgress>(packed), programme);

            Assert.Equal(1, restored.PlayerGrade.Value);
            Assert.True(restored.GetExerciseProgress("ex-1").IsCompleted);
            Assert.False(restored.GetExerciseProgress("ex-2").IsCompleted);
            Assert.False(restored.GetExerciseProgress("assessment-1").IsCompleted);
            Assert.Equal(3, restored.GetExerciseProgress("assessment-1").mistakesMade);
            // Repacking the restored progress with the same guid must give the identical string,
            // so the round trip loses nothing the compressed form holds.
            Assert.Equal(packed, JsonConvert.SerializeObject(translator.GetCompressedUserProgress(guid, restored, ProgrammeId)));

            // The failed assessment keeps the competencies of every interaction it was failed in.
            progress.AssessmentInteractionMistakes["interaction-1"] = new List<string> { "counting" };
            progress.AssessmentInteractionMistakes["interaction-2"] = new List<string> { "adding" };
            // Single also asserts that there is exactly one entry for the assessment.
            var failed = translator.GetCompressedUserProgress(guid, progress, ProgrammeId).AssessmentProgress.Single(ap => ap.ExerciseId == "assessment-1");
            // The order counting then adding follows the order in which the two interactions were
            // added.
            Assert.Equal(new[] { "counting", "adding" }, failed.FailedCompetencies);
        }

        [Fact]
        public void ProgressOfAProgrammeIsReadBackAfterRestart()
        {
            var game = Start();
            var guid = Guid.NewGuid();
            var progress = new UserProgressData();
            progress.PlayerGrade.Value = 2;
            progress.TotalPlaytime.Value = TimeSpan.FromMinutes(5);
            // The progress is stored under both the programme id and the guid, and must be read
            // back with the same pair.
            Run(() => Resolve<ProgressProvider>().SetUserProgressForProgramme(ProgrammeId, guid, progress, true));

            game.Player.Start("UsersTest");
            // The programme is registered again after the scene start, as Start does, before its
            // progress is read.
            AddProgramme();
            var readBack = Run(() => Resolve<ProgressProvider>().GetUserProgressForProgramme(ProgrammeId, guid));
            Assert.Equal(2, readBack.PlayerGrade.Value);
            Assert.Equal(TimeSpan.FromMinutes(5), readBack.TotalPlaytime.Value);
        }

        /// <summary>
        /// A blank scene on a fresh device, with the programme the accounts enrol in, and the
        /// profiles loaded as start-up loads them.
        /// </summary>
        private static GameHarness Start()
        {
            var game = new GameHarness();
            // Registered under the name that both Start and the restarts in the tests load.
            SceneManager.RegisterScene("UsersTest", () => SceneCatalogue.Context());
            game.Start("UsersTest");
            AddProgramme();
            // Profiles are loaded before any test creates or looks up users.
            Run(() => Resolve<IUserDataProvider>().Initialize());
            return game;
        }

        private static void AddProgramme() =>
            Resolve<ProgrammeLibrary>().AddProgrammes(new Programme { Id = ProgrammeId, Label = "Математика", UserProgressDataPostfix = "math" });

        private static Guid CreateStudent(string name, string email)
        {
            // The cast is needed because CreateLocalUserFromStudentModel is called on the concrete
            // class.
            var management = (UserManagementService)Resolve<IUserManagementService>();
            var model = new StudentFormModel
            {
                Name = name, Email = email, Password = "secret1", Age = 8, Gender = "gender-girl", AvatarId = "avatar-1",
                Enrollments = new List<ProgrammeEnrollment> { new ProgrammeEnrollment { ProgrammeId = ProgrammeId, StartingGrade = 1 } },
            };
            // The new account's guid is returned for log-in, lookups and server queries.
            return Run(() => management.CreateLocalUserFromStudentModel(model));
        }

        /// <summary>
        /// One grade of one building: two exercises and an assessment, as the downloaded content
        /// holds it, and the rewards an assessment draws from.
        /// </summary>
        private static void WriteCurriculum(GameHarness game)
        {
            var programme = Resolve<ProgrammeLibrary>().GetProgrammeById(ProgrammeId);
            // An anonymous object shaped like gradesconfig.json: one grade, one building and two
            // lessons; IsAssessment on lesson-2 makes assessment-1 an assessment.
            var grades = new
            {
                Grades = new[]
                {
                    new
                    {
                        GradeId = "grade-1",
                        Buildings = new[]
                        {
                            new
                            {
                                BuildingId = "building-1",
                                Lessons = new object[]
                                {
                                    new { LessonId = "lesson-1", Configuration = new[] { new { ExerciseId = "ex-1", MaxProgress = 400 }, new { ExerciseId = "ex-2", MaxProgress = 400 } } },
                                    new { LessonId = "lesson-2", IsAssessment = true, Configuration = new[] { new { ExerciseId = "assessment-1", MaxProgress = 400 } } },
                                },
                                MajorUpgrades = new[] { new { MajorUpgradeId = "major-1" } },
                            },
                        },
                    },
                },
            };
            // Written under the programme's extracted content path, where downloaded content would
            // be.
            var gradesPath = Path.Combine(RemoteContentService.GetContentExtractedPath(programme), "content", "gradesconfig.json");
            Directory.CreateDirectory(Path.GetDirectoryName(gradesPath));
            // The directory is created first because the extracted path does not exist yet on a
            // new harness.
            File.WriteAllText(gradesPath, JsonConvert.SerializeObject(grades));

            var library = Path.Combine(game.DataDir, "content-library");
            Directory.CreateDirectory(Path.Combine(library, "imagecollection"));
            // Four reward ids in the content library's image collection.
            File.WriteAllText(Path.Combine(library, "imagecollection", "rewardscollection.json"),
                JsonConvert.SerializeObject(new[] { "apple", "pear", "plum", "cherry" }.Select(id => new { RewardId = id })));
            // The library path must be set before LoadEntryCollection, which then loads the
            // rewards file written above.
            Resolve<PersistentContentService>().SetContentLibraryPath("content", library);
            Resolve<RewardProvider>().LoadEntryCollection();
        }

        /// <summary>
        /// The N format gives 32 hex digits without hyphens; each call gives a new address, so
        /// accounts from different tests do not share an email.
        /// </summary>
        private static string NewEmail() => $"user-{Guid.NewGuid():N}@example.com";

        /// <summary>
        /// Blocks on the request and returns only the status code.
        /// </summary>
        private static HttpStatusCode Get(string path) => Http.GetAsync($"{BackendFixture.Url}/{path}").GetAwaiter().GetResult().StatusCode;
    }
}
