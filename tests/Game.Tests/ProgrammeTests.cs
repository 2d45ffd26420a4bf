/*
 * Tests the Programme screen as a logged-in pupil reaches it: the programme list, the caregiver
 * question, grade selection and the grade download, up to the math game world. OnProgrammeScreen
 * makes a pupil on the server who is enrolled in reading only and logs in on a fresh device.
 * RegisteredOnProgrammeScreen registers a pupil through the game instead, so no content is on the
 * device. Both choose math through MathButton.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.RegularExpressions;
using MelvoRio.CantWaitToLearn.DownloadableContent;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.RemoteContent;
using MelvoRio.CantWaitToLearn.User.Providers;
using MelvoRio.CantWaitToLearn.User.Services;
using TMPro;
using UnityEngine.UI;
using Xunit;
using Zenject;

using static Game.Tests.GameHarness;

namespace Game.Tests
{
    /// <summary>
    /// The Programme screen reached as the game reaches it: choosing a programme, its caregiver
    /// question, grade selection and grade download, up to the programme's game world.
    /// </summary>
    public class ProgrammeTests
    {
        private static readonly HttpClient Http = new HttpClient();
        /// <summary>
        /// The first programme button is math, as the label checks in the first test show.
        /// </summary>
        private const string MathButton = "ProgrammeButtonPrefab(Clone)/programmeButton#0";

        [Fact]
        public void ChoosingAProgrammeAsksTheCaregiverOffersTheGradesAndOpensItsGameworld()
        {
            var game = OnProgrammeScreen();
            var tree = game.Tree();
            // Both programmes are listed by their labels.
            Assert.Contains("ProgrammeButtonPrefab(Clone)/labelTextField  \"Математика\"", tree);
            Assert.Contains("ProgrammeButtonPrefab(Clone)/labelTextField  \"Читання\"", tree);
            // The caregiver question is not asked until a programme is chosen.
            Assert.DoesNotContain("CaregiverLockView", tree);

            game.Do($"click {MathButton}");
            game.PassCaregiverLock();
            // After the question the grade choice offers grade 1 as a button.
            Assert.Contains("GradeSelectionController/grade-1  [button]", game.Tree());
            game.Do("click GradeSelectionController/grade-1");
            game.WaitForScene("GameworldMath");

            var programme = Resolve<ProgrammeLibrary>().CurrentProgramme;
            Assert.Equal("ua-uk-math", programme.Id);
            var user = Resolve<IUserService>().Profile.PlayerGuid.Value;
            // Run pumps frames until the nested awaits end: first the programme's progress store,
            // then this pupil's record.
            var progress = Run(async () => await (await Resolve<ProgressProvider>().GetProgressForProgramme(programme)).GetProgressForUser(user));
            // Choosing grade 1 is stored as the pupil's grade.
            Assert.Equal(1, progress.PlayerGrade.Value);
        }

        [Fact]
        public void ChoosingAProgrammeWithoutItsContentDownloadsTheGradeAndCancellingLeavesNothing()
        {
            // A pupil registered on this device, with nothing downloaded yet.
            var game = RegisteredOnProgrammeScreen();
            var service = Resolve<IRemoteContentService>();
            var math = Resolve<ProgrammeLibrary>().GetProgrammeById("ua-uk-math");
            // The content service reports that the math grade must be downloaded before the
            // choice.
            Assert.True(service.GradeNeedsDownload(math, "grade-1"));

            game.Do($"click {MathButton}");
            // Choosing the programme opens the download confirmation.
            Assert.Contains("DownloadableContentView/confirmButton  [button]", game.Tree());
            game.Do("click DownloadableContentView/cancelButton");
            game.Do("wait 1");
            // Cancelling keeps the Programme screen open and closes the panel.
            Assert.Equal("scene: Programme", game.Do("scene").Trim());
            Assert.DoesNotContain("DownloadableContentView/confirmButton", game.Tree());
            Assert.False(service.IsGradeLocallyAvailable(math, "grade-1"));
            var path = RemoteContentService.GetContentExtractedPath(math);
            // Nothing but manifest files may remain in the programme's extracted folder, if it
            // exists at all.
            Assert.True(!Directory.Exists(path) || Directory.EnumerateFiles(path, "*", SearchOption.AllDirectories).All(f => f.EndsWith(".manifest")));

            game.Do($"click {MathButton}");
            var tree = game.Tree();
            // The confirmation shows the size in whole MB in two places.
            Assert.Matches(@"downloadSizeText  ""Розмір: \d+ МБ""", tree);
            Assert.Matches(@"downloadSizeConfirmText  ""Буде завантажено \d+ МБ. Продовжити\?""", tree);
            // AcceptDownload confirms and starts the download.
            game.AcceptDownload();
            game.WaitForScene("GameworldMath");
            Assert.True(service.IsGradeLocallyAvailable(math, "grade-1"));
            var view = Resolve<DownloadableContentView>().transform;
            // After the download the view's bar stays full.
            Assert.Equal(1f, view.Find("progressBarFill").GetComponent<Image>().fillAmount);
            // The progress texts keep what the download last showed: a programme's name (each programme's status is applied in turn) and its MB.
            Assert.Contains(view.Find("downloadProgrammeTitleText").GetComponent<TextMeshProUGUI>().text, Resolve<ProgrammeLibrary>().Programmes.Select(p => p.Label));
            // The size text keeps the last progress as two whole-MB counts.
            Assert.Matches(@"^\d+ / \d+ МБ$", view.Find("interactiveDownloadSizeProgressText").GetComponent<TextMeshProUGUI>().text);
        }

        // ---- helpers ----

        /// <summary>
        /// A pupil of the server (enrolled in reading only) logged in on a new device, in the
        /// Programme screen opened with Play.
        /// </summary>
        internal static GameHarness OnProgrammeScreen()
        {
            var email = $"prog-{Guid.NewGuid():N}@example.com";
            var uuid = Guid.NewGuid().ToString();
            Assert.True(BackendFixture.Post("api/User/", new { uuid, email, password = "secret1", role = "Student", username = "Марко", code = "66666" }).IsSuccessStatusCode);
            // The profile enrols the pupil in reading only, so choosing math is a new choice.
            Assert.True(BackendFixture.Post("api/Profile/", new { uuid, agreement = "true", name = "Марко", age = 8, gender = "Male", avatarId = "avatar-1", enrollments = "[{\"ProgrammeId\":\"ua-uk-reading\",\"StartingGrade\":1}]" }).IsSuccessStatusCode);
            var game = new GameHarness().Start();
            // The login accepts any download the game offers and stops on the Programme screen.
            game.LogInToProgrammeScreen(email);
            return game;
        }

        /// <summary>The sample programme's game world of that pupil, chosen in the Programme screen.</summary>
        internal static GameHarness InGameworld()
        {
            var game = OnProgrammeScreen();
            // Math is chosen, the caregiver question is answered, and grade 1 is picked.
            game.Do($"click {MathButton}");
            game.PassCaregiverLock();
            game.Do("click GradeSelectionController/grade-1");
            game.WaitForScene("GameworldMath");
            return game;
        }

        /// <summary>A pupil registered on this device (no content downloaded), in the Programme screen.</summary>
        private static GameHarness RegisteredOnProgrammeScreen()
        {
            var game = new GameHarness().Start();
            // RegisterStudent closes the programme step's modal, after which the Programme screen
            // should open.
            game.RegisterStudent($"reg-{Guid.NewGuid():N}@example.com");
            game.WaitForScene("Programme");
            return game;
        }

    }
}
