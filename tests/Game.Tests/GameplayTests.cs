using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using MelvoRio.CantWaitToLearn.Interactions.RMG460;
using MelvoRio.CantWaitToLearn.Interactions.RMGBook;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.RemoteContent;
using MelvoRio.CantWaitToLearn.User.Services;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;

using static Game.Tests.GameHarness;

namespace Game.Tests
{
    /// <summary>
    /// The game world, the lesson map and the mini-games of the sample programme, played by a new
    /// pupil through the scenes with the player's commands, against the server stand-in.
    /// </summary>
    public class GameplayTests
    {
        /// <summary>
        /// The math programme's id as the server knows it, sent in class start lessons and homework
        /// tasks; the reading programme is named by its literal id where it is needed.
        /// </summary>
        private const string ProgrammeId = "ua-uk-math";
        private static readonly HttpClient Http = new HttpClient();

        [Fact]
        public void GameworldShowsThePupilAndItsMapOpensTheCurrentBuildingsLessons()
        {
            // The pupil's id is not needed here, so it is discarded.
            var game = NewPupilInGameworld(out _);
            // Tree lines have the form path, two spaces, then the quoted text, so the match checks
            // both the HUD label and the name from the seeded profile.
            Assert.Contains("HUDView/usernameText  \"Оленка\"", game.Tree());
            // The HUD keeps the avatar id from the profile posted in NewPupilInGameworld, not only
            // the picture.
            Assert.Equal("avatar-2", UnityEngine.Object.FindObjectOfType<MelvoRio.CantWaitToLearn.HUD.HUDView>().AvatarId);
            // No homework was seeded, so the HUD must not offer the homework button.
            Assert.DoesNotContain("HUDView/homeworkButton", game.Tree());

            // The map button switches scenes at once; the next assertion reads the scene with no
            // wait in between.
            game.Do("click HUDView/mapButton");
            Assert.Equal("scene: GamesPerBuilding", game.Do("scene").Trim());
            var tree = game.Tree();
            // The first lesson's exercises are laid out under their lesson id, and each is a
            // tappable button.
            Assert.Contains("g1-b1-l1/math-exercise-count  [button]", tree);
            // A new pupil's first exercise is open; the locked test below checks the second
            // lesson's exercise.
            Assert.Contains("g1-b1-l1/math-exercise-count/stateText  \"open\"", tree);
        }

        [Fact]
        public void ALockedLessonAnswersATapWithFeedbackOnly()
        {
            var game = OnLessonMap(out _);
            // The second lesson sits on the swiper's next page, so its exercise is only in the
            // tree after paging.
            game.Do("click PageSwiper/nextButton");
            Assert.Contains("g1-b1-l2/math-exercise-compare/stateText  \"locked\"", game.Tree());
            // A tap on a locked exercise is still accepted as a click; the check is that no scene
            // change follows it.
            game.Do("click math-exercise-compare");
            game.Do("wait 2");
            // After two seconds of game time the map is still open, so the tap only gave feedback.
            Assert.Equal("scene: GamesPerBuilding", game.Do("scene").Trim());
        }

        [Fact]
        public void SampleQuizTakesWrongAndRightAnswersAndRecordsTheResult()
        {
            // The pupil's id is kept so the server's progress record can be looked up at the end.
            var game = OnLessonMap(out var id);
            game.Do("click math-exercise-count");
            game.Do("wait 2");
            // The quiz opens on its first question, shown as a statement to judge as true or
            // false.
            Assert.Contains("questionText  \"2 + 1 = 3?\"", game.Tree());

            // A wrong answer leaves the same question on screen: the quiz does not advance on a
            // mistake.
            game.Do("click incorrectButton");
            game.Do("wait 2");
            Assert.Contains("questionText  \"2 + 1 = 3?\"", game.Tree());

            // After a right answer and three seconds the next question is shown.
            game.Do("click correctButton");
            game.Do("wait 3");
            Assert.Contains("questionText  \"1 + 1 = 2?\"", game.Tree());
            game.Do("click correctButton");
            // Answering the last question right ends the exercise and returns to the map, which
            // can take several seconds, so the scene is polled.
            game.WaitForScene("GamesPerBuilding");
            game.Do("wait 3");
            // The map's state text shows that the game has recorded the exercise as done.
            Assert.Contains("math-exercise-count/stateText  \"completed\"", game.Tree());

            // The score service records 2 stars for this run, which had one wrong tap before the
            // first right answer.
            Assert.Equal(2, Resolve<MelvoRio.CantWaitToLearn.Score.IScoreService>().GetStarsWonInExercise("math-exercise-count"));
            // The chain of dictionaries goes grade, building, lesson, game; any missing key throws
            // and fails the test.
            var progress = Resolve<IUserService>().Progress.Grades["grade-1"].Buildings["math-grade-1-building-1"].Lessons["g1-b1-l1"].Games["math-exercise-count"];
            Assert.True(progress.IsCompleted);
            // The server's progress for the pupil, fetched by the game's own player id, must
            // mention math-sample-2, so the result reached the server and was not only kept on the
            // device.
            Assert.Contains("math-sample-2", Get($"api/teacher-tool/Progress/studentProgress/{id}"));
        }

        [Fact]
        public void LetterTracingAlongTheStrokeCompletesTheExercise()
        {
            // Each tracing test starts a new pupil so that the letter exercise is still open.
            var game = OnLessonMap(out _);
            game.Do("click math-exercise-letter");
            game.Do("wait 2");
            // A short drag moves the handle along the stroke and leaves it open.
            game.Do("drag TraceableLetterA(Clone)/sharedDraggable 60 0");
            game.Do("wait 1");
            // The handle's position along the stroke's curve is read straight from its component.
            var t = EnginePlayer.Find("TraceableLetterA(Clone)/sharedDraggable").GetComponent<DraggableAlongBezierController>().CurrentNormalizedT;
            // The 60-unit drag must leave the handle clearly inside the stroke, neither at the
            // start nor at the end.
            Assert.InRange(t, 0.1f, 0.9f);
            // A partial trace does not finish the exercise.
            Assert.Equal("scene: Exercise", game.Do("scene").Trim());

            // A further 160 units carry the handle to the stroke's end, which completes the
            // exercise and returns to the map; TraceLetter does the same with one 220-unit drag.
            game.Do("drag TraceableLetterA(Clone)/sharedDraggable 160 0");
            game.WaitForScene("GamesPerBuilding");
            game.Do("wait 3");
            Assert.Contains("math-exercise-letter/stateText  \"completed\"", game.Tree());
        }

        /// <summary>
        /// Traces the letter in one drag from an open lesson map and waits until the map is back;
        /// the caller must already be on the map.
        /// </summary>
        private static void TraceLetter(GameHarness game)
        {
            game.Do("click math-exercise-letter");
            game.Do("wait 2");
            game.Do("drag TraceableLetterA(Clone)/sharedDraggable 220 0");
            game.WaitForScene("GamesPerBuilding");
            game.Do("wait 3");
        }

        [Fact]
        public void FinishingALessonFliesItsRewardsUnlocksTheNextAndSurvivesARestart()
        {
            // The seed puts the pupil in a class that starts at the first lesson before the game
            // logs in.
            var game = NewPupilInGameworld(out _, seed: uuid => JoinClass(uuid, "g1-b1-l1"));
            game.Do("click HUDView/mapButton");
            game.Do("wait 1");
            TraceLetter(game);
            // The letter's map button shows progress straight after tracing, before the game moves
            // on.
            Assert.True(UnityEngine.Object.FindObjectsOfType<MelvoRio.CantWaitToLearn.Scenes.GamesPerBuilding.GameButton>().Single(b => b.exerciseId == "math-exercise-letter").Progress > 0);
            // After a moment the game leaves the map for the game world; the comment below
            // explains this as the stage's minor present.
            game.WaitForScene("GameworldMath");
            game.Do("click HUDView/mapButton");
            game.Do("wait 1");
            game.Do("click math-exercise-count");
            game.Do("wait 2");
            // Answers right up to three times while the quiz is still open and stops as soon as
            // the scene changes, so the loop copes with any question count up to three.
            for (var i = 0; i < 3 && game.Do("scene").Trim() == "scene: Exercise"; i++) { game.Do("click correctButton"); game.Do("wait 3"); }
            // The letter earned the stage's one minor present (it sent the pupil to the game world); this exercise earns none.
            for (var i = 0; i < 20 && game.Do("scene").Trim() == "scene: GamesPerBuilding"; i++) game.Do("wait 1");
            Assert.Equal("scene: GamesPerBuilding", game.Do("scene").Trim());

            // Starting the player again on the same harness keeps the same data folder, so
            // whatever the game saved must survive the restart.
            game.Start();
            // After the restart the game offers the signed-in account again, and Play leads to the
            // Programme screen.
            game.Do("click _accountActionButtons/_playButton");
            game.WaitForScene("Programme");
            // The first programme button is the math programme (see MathButton in ProgrammeTests).
            game.Do("click ProgrammeButtonPrefab(Clone)/programmeButton#0");
            game.WaitForScene("GameworldMath");
            // The progress read after the restart must still hold the completed lesson and the
            // unlocked minor upgrade.
            var building = Resolve<IUserService>().Progress.Grades["grade-1"].Buildings["math-grade-1-building-1"];
            Assert.True(building.Lessons["g1-b1-l1"].IsCompleted);
            Assert.False(building.MinorUpgrades["math-grade-1-upgrade-1-a"].IsLocked);
            game.Do("click HUDView/mapButton");
            game.Do("wait 1");
            // The map opens on the first lesson not yet completed.
            Assert.Contains("g1-b1-l2/math-exercise-compare/stateText  \"open\"", game.Tree());
        }

        [Fact]
        public void SwitchProgrammeOpensTheOtherProgrammesGameworld()
        {
            var game = NewPupilInGameworld(out _);
            // The HUD offers the other programme by its id.
            game.Do("click HUDView/ua-uk-reading");
            // The caregiver question may or may not come up on a switch, so it is answered only
            // when the tree shows it.
            if (game.Tree().Contains("Скільки буде")) game.PassCaregiverLock();
            game.WaitForScene("GameworldReading");
            // The library's current programme has to follow the switch, not just the scene.
            Assert.Equal("ua-uk-reading", Resolve<ProgrammeLibrary>().CurrentProgramme.Id);
        }

        [Fact]
        public void SwitchingToAProgrammeWhoseGradeIsNotDownloadedPlaysItsDemoAndLeavingItLogsOut()
        {
            var game = NewPupilInGameworld(out _);
            // Removes the reading programme's first grade from the device, so the switch below
            // finds it absent.
            var reading = Resolve<ProgrammeLibrary>().GetProgrammeById("ua-uk-reading");
            var removal = Resolve<MelvoRio.CantWaitToLearn.RemoveContent.RemoveContentController>();
            removal.RemoveGradesPerProgramme(new Dictionary<Programme, List<string>> { [reading] = new List<string> { "grade-1" } }, true);
            // The completion task is taken before the removal is confirmed, and the Run call
            // further on awaits it.
            var removed = removal.WaitForCompletion();
            game.Do("click contentRemovalConfirmationPanelView(Clone)/confirmButton");
            // Run pumps frames until the removal ends and the reading programme's remote status is
            // refreshed, so the game sees the grade as gone.
            Run(async () => { await removed; await Resolve<IRemoteContentService>().RefreshRemoteContentStatus(reading); });

            game.Do("click HUDView/ua-uk-reading");
            // With its grade absent, the switch opens an exercise straight away instead of the
            // reading game world.
            game.WaitForScene("Exercise");
            Assert.Equal("ua-uk-reading", Resolve<ProgrammeLibrary>().CurrentProgramme.Id);
            game.Do("click ExerciseView/backButton");
            // Leaving the demo goes through the same leave-and-confirm steps as a normal exercise.
            game.Do("click leaveExerciseButton");
            game.Do("click confirmExitModal/confirmButton");
            game.WaitForScene("Accounts");
            // Confirming the exit returns to the Accounts screen and signs the pupil out.
            Assert.False(Resolve<IUserService>().Authenticated);
        }

        [Fact]
        public void CaregiverButtonOpensThePupilsProfileAndATeachersTool()
        {
            // The caregiver button opens a different scene for each role.
            var game = NewPupilInGameworld(out _);
            game.Do("click HUDView/caregiverButton");
            game.WaitForScene("UserProfile");

            // A second pupil with the Teacher role, in a fresh harness, gets the teachers' tool
            // instead of the profile.
            game = NewPupilInGameworld(out _, role: "Teacher");
            game.Do("click HUDView/caregiverButton");
            game.WaitForScene("TeacherTool");
        }

        [Fact]
        public void ChoosingAStreamingModeOffersToRemoveTheStreamableGradeAndConfirmingRemovesIt()
        {
            var game = NewPupilInGameworld(out _);
            var reading = Resolve<ProgrammeLibrary>().GetProgrammeById("ua-uk-reading");
            // One extracted reading exercise file shows that the grade is on disk before the mode
            // change.
            var sound = Path.Combine(RemoteContentService.GetContentExtractedPath(reading), "content", "exercises", "reading-exercise-sound.json");
            // Checking the file first keeps the later missing-file assertion meaningful.
            Assert.True(File.Exists(sound));
            game.Do("click HUDView/caregiverButton");
            game.WaitForScene("UserProfile");
            game.Do("click _downloadModeBtn");
            // Picks the Wi-Fi-only streaming mode, which leads the game to offer removal of the
            // grades it can now stream.
            game.Do("toggle DownloadModeView/ModeStreamingWifiOnly/toggle");
            game.Do("click DownloadModeView/confirmButton");
            // The removal panel opens after the mode is confirmed and needs its own confirmation.
            game.Do("click contentRemovalConfirmationPanelView(Clone)/confirmButton");
            game.Do("wait 2");
            // No loader may be left on screen once the removal has ended.
            Assert.DoesNotContain("FadeLoaderView", game.Tree());
            Assert.False(File.Exists(sound));
            // The content service must also report the grade as absent, not just the file system.
            Assert.False(Resolve<IRemoteContentService>().IsGradeLocallyAvailable(reading, "grade-1"));
        }

        [Fact]
        public void HomeworkSentToThePupilsClassShowsItsButtonAndHighlightsItsExercises()
        {
            // SendHomework runs as the seed, so the homework is already on the server at login.
            var game = NewPupilInGameworld(out _, seed: SendHomework);
            Assert.Contains("HUDView/homeworkButton", game.Tree());
            game.Do("click HUDView/homeworkButton");
            game.WaitForScene("GamesPerBuilding");
            game.Do("wait 2");
            // Reads the homework flag straight from the map buttons and sorts the ids so that the
            // layout order does not matter.
            var marked = UnityEngine.Object.FindObjectsOfType<MelvoRio.CantWaitToLearn.Scenes.GamesPerBuilding.GameButton>().Where(b => b.IsHomework).Select(b => b.exerciseId).OrderBy(x => x);
            // The homework names lesson g1-b1-l1, whose two exercises are both flagged.
            Assert.Equal(new[] { "math-exercise-count", "math-exercise-letter" }, marked);
        }

        [Fact]
        public void HomeworkWhoseExercisesAreDoneShowsNoButton()
        {
            // Progress is saved before the homework is sent, so every homework exercise is already
            // done and the HUD shows no button.
            var game = NewPupilInGameworld(out _, seed: uuid => { SaveProgress(uuid, "math-exercise-count", "math-exercise-letter"); SendHomework(uuid); });
            Assert.DoesNotContain("HUDView/homeworkButton", game.Tree());
        }

        [Fact]
        public void ReadAlongBookTurnsItsPagesAsksItsQuestionAndEndsAtTheBackCover()
        {
            var game = NewPupilInGameworld(out _);
            game.Do("click HUDView/ua-uk-reading");
            game.WaitForScene("GameworldReading");
            game.Do("click HUDView/mapButton");
            game.Do("wait 1");
            // The reading map names its first exercise under its lesson id.
            game.Do("click g1-b1-l1/reading-exercise-book");
            game.Do("wait 2");
            // The book first shows a start button.
            game.Do("click bookStartButton");
            Assert.Contains("Book Page 1/rightPageText  \"Кіт спить.\"", game.Tree());
            // The quotes keep the space in the page's object name inside one argument.
            game.Do("click \"Book Page 1/nextButton\"");
            game.Do("wait 2");
            // The second page asks a question instead of showing text.
            Assert.Contains("Question Page 2/questionText  \"Хто спить?\"", game.Tree());

            // A wrong answer leaves the book open for another try.
            Answer("Пес");
            game.Do("wait 2");
            Assert.Contains("RMGBookInteractionView", game.Tree());
            Answer("Кіт");
            // After the right answer the book may take several seconds to close, so the test waits
            // up to ten seconds.
            for (var i = 0; i < 10 && game.Tree().Contains("RMGBookInteractionView"); i++) game.Do("wait 1");
            Assert.DoesNotContain("RMGBookInteractionView", game.Tree());
            game.WaitForScene("GamesPerBuilding");
            game.Do("wait 3");
            Assert.Contains("reading-exercise-book/stateText  \"completed\"", game.Tree());
        }

        [Fact]
        public void LeavingAnExerciseAsksForConfirmation()
        {
            var game = OnLessonMap(out _);
            game.Do("click math-exercise-count");
            game.Do("wait 2");
            game.Do("click ExerciseView/backButton");
            game.Do("click leaveExerciseButton");
            Assert.Contains("confirmExitModal/confirmButton", game.Tree());
            game.Do("click confirmExitModal/cancelButton");
            Assert.Equal("scene: Exercise", game.Do("scene").Trim());

            game.Do("click ExerciseView/backButton");
            game.Do("click leaveExerciseButton");
            game.Do("click confirmExitModal/confirmButton");
            game.WaitForScene("GamesPerBuilding");
            Assert.Contains("math-exercise-count/stateText  \"open\"", game.Tree());
        }

        [Fact]
        public void HudSettingsOpenAndCloseAndSwitchAccountLogsOut()
        {
            var game = NewPupilInGameworld(out _);
            Assert.DoesNotContain("HUDView/gameworldSettings", game.Tree());
            game.Do("click HUDView/settingsButton");
            game.Do("wait 1");
            Assert.Contains("HUDView/gameworldSettings", game.Tree());
            game.Do("click HUDView/settingsButton");
            game.Do("wait 1");
            Assert.DoesNotContain("HUDView/gameworldSettings", game.Tree());

            game.Do("click HUDView/switchAccountButton");
            game.WaitForScene("Accounts");
            Assert.False(Resolve<IUserService>().Authenticated);
        }

        [Fact]
        public void AfterTheGradesLastExerciseTheDiplomaButtonShowsOnceAndOpensTheCelebration()
        {
            // Another device saved the first lesson's exercises as done; the pupil's class opens the second, the grade's last.
            var game = NewPupilInGameworld(out _, seed: uuid => { SaveProgress(uuid, "math-exercise-count", "math-exercise-letter"); JoinClass(uuid, "g1-b1-l2"); });
            // No diploma is offered before the grade's last exercise is done.
            Assert.DoesNotContain("HUDView/diplomaButton", game.Tree());
            game.Do("click HUDView/mapButton");
            game.Do("wait 1");
            // The last exercise is on the map's second page.
            game.Do("click PageSwiper/nextButton");
            game.Do("click math-exercise-compare");
            game.Do("wait 2");
            // One right answer completes the compare exercise.
            game.Do("click correctButton");
            // The exercise also earns the stage's minor present, which sends the pupil to the game world.
            game.WaitForScene("GameworldMath");
            game.Do("wait 1");
            game.Do("click HUDView/diplomaButton");
            game.Do("wait 2");
            var tree = game.Tree();
            Assert.Contains("CelebrationView/playerNameTextField  \"Оленка\"", tree);
            Assert.Contains("Математика", tree);
            // The celebration's character must be playing its idle animation once it opens.
            Assert.Equal("CharacterIdle", UnityEngine.Object.FindObjectOfType<MelvoRio.CantWaitToLearn.Celebration.AnimationComponent>().CurrentAnimation);

            game.Do("click CelebrationView/closeButton");
            game.Do("wait 1");
            Assert.DoesNotContain("CelebrationView", game.Tree());
            // Closing the celebration leaves the pupil in the math game world.
            Assert.Equal("scene: GameworldMath", game.Do("scene").Trim());

            // The diploma is awarded once: the game world opened again offers no new one.
            game.Do("click HUDView/mapButton");
            game.Do("wait 1");
            // Going back from the map reopens the game world, which is where a new diploma would
            // be offered.
            game.Do("click GamesPerBuildingView/backButton");
            game.WaitForScene("GameworldMath");
            // The reopened game world shows no diploma button, so the diploma is given once.
            Assert.DoesNotContain("HUDView/diplomaButton", game.Tree());
        }

        /// <summary>
        /// A new pupil of the server, signed in on a new device from the start of the program, who
        /// chooses the sample programme (its caregiver question, grade 1) and is in its game world.
        /// </summary>
        internal static GameHarness NewPupilInGameworld(out Guid id, Action<string> seed = null, string role = "Student")
        {
            // A new email and uuid on each call keep the tests' accounts apart on the shared
            // server.
            var email = $"pupil-{Guid.NewGuid():N}@example.com";
            var uuid = Guid.NewGuid().ToString();
            // The role is posted with the account and decides, for example, where the caregiver
            // button leads.
            Assert.True(BackendFixture.Post("api/User/", new { uuid, email, password = "secret1", role, username = "Оленка", code = "66666" }).IsSuccessStatusCode);
            // The profile enrols the pupil in reading only; math is chosen in the game, so its
            // grade is picked and downloaded below.
            Assert.True(BackendFixture.Post("api/Profile/", new { uuid, agreement = "true", name = "Оленка", age = 8, gender = "Female", avatarId = "avatar-2", enrollments = "[{\"ProgrammeId\":\"ua-uk-reading\",\"StartingGrade\":1}]" }).IsSuccessStatusCode);
            // The seed gets the server's uuid as a string, before the game has started.
            seed?.Invoke(uuid);
            // A new harness gives a new data folder, so nothing remains from an earlier test on
            // the device.
            var game = new GameHarness().Start();
            game.LogInToProgrammeScreen(email);
            game.Do("click ProgrammeButtonPrefab(Clone)/programmeButton#0");
            // A pupil whose saved progress names the grade goes straight to the game world.
            if (game.Do("scene").Trim() != "scene: GameworldMath")
            {
                // Teachers are never asked the caregiver question.
                game.PassCaregiverLock(required: role == "Student");
                // The game asks for the grade, and a download may follow if its content is
                // missing.
                game.Do("click GradeSelectionController/grade-1");
                game.AcceptDownload();
            }
            game.WaitForScene("GameworldMath");
            // The id is taken from the game's profile, the id that the game's own calls use.
            id = Resolve<IUserService>().Profile.PlayerGuid.Value;
            return game;
        }

        /// <summary>Puts the pupil in a new class of the server (its lessons open up to startLesson); returns the class id.</summary>
        private static string JoinClass(string pupil, string startLesson = null)
        {
            // The same new id is sent as both the record's uuid and its class id.
            var classId = Guid.NewGuid().ToString();
            // The anonymous member takes its name from the ProgrammeId constant, so a start lesson
            // is sent as ProgrammeId ua-uk-math with LessonId, for example g1-b1-l2; with no start
            // lesson the list is empty.
            var start = startLesson == null ? new object[0] : new object[] { new { ProgrammeId, LessonId = startLesson } };
            BackendFixture.Post("api/teacher-tool/Classes", new { uuid = classId, ClassId = classId, Name = "Клас А", StartFromLessons = start });
            // The class link is its own record with a new uuid; the status codes of these two
            // posts are not checked.
            BackendFixture.Post("api/teacher-tool/ClassesAndUsers", new { uuid = Guid.NewGuid().ToString(), classId, studentId = pupil });
            return classId;
        }

        /// <summary>Sends the first lesson as homework to a new class of the pupil, open from a minute ago until tomorrow.</summary>
        private static void SendHomework(string pupil)
        {
            // Times are in Unix seconds: the task opens 60 seconds before now and closes 86400
            // seconds, one day, after it.
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            // Each homework goes to a new class joined without a start lesson.
            BackendFixture.Post("api/teacher-tool/Task", new { uuid = Guid.NewGuid().ToString(), classId = JoinClass(pupil),
                name = "Завдання", programmeId = ProgrammeId, lessonId = "g1-b1-l1", isSent = true, startDate = now - 60, endDate = now + 86400 });
        }

        /// <summary>Saves the pupil's progress in the math programme on the server (grade 1, these exercises completed), as another device would.</summary>
        private static void SaveProgress(string pupil, params string[] completed) =>
            BackendFixture.Post("api/Progress", new { userId = pupil, programme = "Math", progress = System.Text.Json.JsonSerializer.Serialize(new
                { PlayerGrade = 1, CompletedExerciseIds = completed, AssessmentProgress = new object[0], CompletedGradeIds = new string[0] }) });

        private static GameHarness OnLessonMap(out Guid id)
        {
            // Passes the pupil's id back to the caller.
            var game = NewPupilInGameworld(out id);
            game.Do("click HUDView/mapButton");
            game.Do("wait 1");
            return game;
        }

        /// <summary>Taps the book's answer with this text (the answer buttons share one name).</summary>
        private static void Answer(string text) =>
            UnityEngine.Object.FindObjectsOfType<AnswerButton>().First(a => a.Answer?.Text == text).GetComponent<Button>().onClick.Invoke();

        /// <summary>
        /// Blocks on the request; GetStringAsync throws on a status that is not a success, which
        /// fails the test.
        /// </summary>
        private static string Get(string path) => Http.GetStringAsync($"{BackendFixture.Url}/{path}").GetAwaiter().GetResult();
    }
}
