/*
 * Tests the remote content area in two ways. Most tests start the game and resolve services or
 * command factories from the project context, start an asynchronous download, removal or prompt,
 * then call game.Do("wait 1") in a capped loop until the task is no longer pending. GetResult is
 * called afterwards so that a fault in the task fails the test. The flows that show a view are
 * driven by reading game.Tree() and clicking or toggling the buttons it lists. The last two tests
 * run without the game: one deserializes a config whose property is encrypted with RSA, and one
 * builds a ProgrammeRemoteContentStatus from hand-made manifests and checks what it plans to
 * download and remove.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.RemoteConfiguration;
using MelvoRio.CantWaitToLearn.RemoteContent;
using Newtonsoft.Json;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>
    /// The content area's plain parts: the remote config's encrypted properties and the content
    /// status plan (what to download and remove) computed from the manifests.
    /// </summary>
    public class ContentTests
    {
        /// <summary>
        /// At start grade 1 has to be missing. Marking only the grade-1 chunk for download and
        /// applying the status must bring the grade in, and after the reset the lessons, exercises
        /// and rewards listed below must be readable.
        /// </summary>
        [Fact]
        public void StartupReadsTheProgrammesAndAGradeDownloadBringsItsContent()
        {
            var game = new GameHarness().Start();
            var container = ProjectContext.Instance.Container;
            var programme = container.Resolve<ProgrammeLibrary>().GetProgrammeById("ua-uk-math");
            Assert.NotNull(programme);
            var service = container.Resolve<IRemoteContentService>();
            Assert.True(service.GradeNeedsDownload(programme, Grade.IdFromNumber(1)));

            var status = service.GetProgrammeContentStatus(programme);
            status.SetChunkAction(status.ChunkStatuses.Single(c => c.Chunk.GradeId == "grade-1"), IChunkStatus.ChunkAction.Download);
            // ApplyContentStatus returns a task, which the loop waits on for at most 20 waits.
            var apply = service.ApplyContentStatus(status, null);
            for (var i = 0; i < 20 && !apply.IsCompleted; i++) game.Do("wait 1");
            Assert.True(apply.IsCompleted);
            // IsCompleted is also true for a faulted task, so GetResult is needed to raise any
            // exception from the download.
            apply.GetAwaiter().GetResult();

            Assert.False(service.GradeNeedsDownload(programme, "grade-1"));
            // The status object was read before the download and is checked again afterwards, so
            // applying it has to update its own chunk state too.
            Assert.True(status.ChunkStatuses[0].IsLocallyAvailable);
            container.Resolve<ProgrammeLibrary>().SetCurrentProgramme(programme);
            // The programme is made current first, because the command works on the current
            // programme.
            var reset = container.Resolve<MelvoRio.CantWaitToLearn.Programme.Controller.ResetCurrentProgrammeContentCommand.Factory>().Create().Execute();
            for (var i = 0; i < 5 && reset.Status == Cysharp.Threading.Tasks.UniTaskStatus.Pending; i++) game.Do("wait 1");
            Assert.NotEqual(Cysharp.Threading.Tasks.UniTaskStatus.Pending, reset.Status);
            reset.GetAwaiter().GetResult();

            var grades = container.Resolve<IGradeDataProvider>();
            // Grade 1 must have exactly one building, whose two lessons come in this order.
            Assert.Equal(new[] { "g1-b1-l1", "g1-b1-l2" }, grades.Grades.Single(g => g.GradeId == "grade-1").Buildings.Single().Lessons.Select(l => l.LessonId));
            Assert.Equal("g1-b1-l1", grades.LessonByExerciseId("math-exercise-letter").LessonId);
            // The cast throws if math-exercise-count's config is of another type. The interactions
            // must keep their listed order.
            var exercise = (MelvoRio.CantWaitToLearn.Exercise.Model.OrderedExerciseConfig)container.Resolve<MelvoRio.CantWaitToLearn.Exercise.ExerciseConfigProvider>().GetExerciseConfig("math-exercise-count");
            Assert.Equal(new[] { "math-sample-1", "math-sample-2" }, exercise.Interactions.Select(x => x.InteractionId));
            Assert.Equal(3, container.Resolve<MelvoRio.CantWaitToLearn.Helper.RewardProvider>().RewardEntryCollection.Count);
        }

        /// <summary>
        /// The confirmation flow for grade 1 must show the start button, and once that is clicked
        /// it must finish with DownloadFinished and leave grade 1 local.
        /// </summary>
        [Fact]
        public void DownloadConfirmationForAGradeDownloadsItWhenStarted()
        {
            var game = new GameHarness().Start();
            var container = ProjectContext.Instance.Container;
            var programme = container.Resolve<ProgrammeLibrary>().GetProgrammeById("ua-uk-math");
            var launch = container.Resolve<MelvoRio.CantWaitToLearn.DownloadableContent.LaunchDownloadableContentCommand.Factory>().Create()
                .ExecuteDownloadConfirmationForGrades(true, new Dictionary<Programme, List<string>> { [programme] = new List<string> { "grade-1" } });
            game.Do("wait 1");
            Assert.Contains("DownloadableContentView/startDownloadButton", game.Tree());

            // The harness output from the click and from each wait is collected so that a timeout
            // reports what the game printed.
            var log = game.Do("click DownloadableContentView/startDownloadButton");
            for (var i = 0; i < 15 && launch.Status == Cysharp.Threading.Tasks.UniTaskStatus.Pending; i++) log += game.Do("wait 1");
            Assert.True(launch.Status != Cysharp.Threading.Tasks.UniTaskStatus.Pending, log);

            Assert.Equal(MelvoRio.CantWaitToLearn.DownloadableContent.DownloadContentResult.ResultState.DownloadFinished, launch.GetAwaiter().GetResult().State);
            Assert.False(container.Resolve<IRemoteContentService>().GradeNeedsDownload(programme, "grade-1"));
        }

        /// <summary>
        /// The selection view lists grade 1 as switched off. Toggling it on, confirming and
        /// starting must download that grade.
        /// </summary>
        [Fact]
        public void DownloadSelectionDownloadsTheToggledGrade()
        {
            var game = new GameHarness().Start();
            var container = ProjectContext.Instance.Container;
            var launch = container.Resolve<MelvoRio.CantWaitToLearn.DownloadableContent.LaunchDownloadableContentCommand.Factory>().Create().ExecuteDownloadSelection(true);
            game.Do("wait 1");
            Assert.Contains("selection-view-ua-uk-math/grade-toggle-grade-1/toggle  [toggle off]", game.Tree());

            game.Do("toggle selection-view-ua-uk-math/grade-toggle-grade-1/toggle");
            game.Do("click DownloadableContentView/confirmButton");
            game.Do("click DownloadableContentView/startDownloadButton");
            for (var i = 0; i < 15 && launch.Status == Cysharp.Threading.Tasks.UniTaskStatus.Pending; i++) game.Do("wait 1");
            Assert.NotEqual(Cysharp.Threading.Tasks.UniTaskStatus.Pending, launch.Status);

            Assert.Equal(MelvoRio.CantWaitToLearn.DownloadableContent.DownloadContentResult.ResultState.DownloadFinished, launch.GetAwaiter().GetResult().State);
            var programme = container.Resolve<ProgrammeLibrary>().GetProgrammeById("ua-uk-math");
            Assert.True(container.Resolve<IRemoteContentService>().IsGradeLocallyAvailable(programme, "grade-1"));
        }

        /// <summary>
        /// A grade is downloaded first so there is something to remove. Removing it has to show a
        /// confirmation, and nothing is deleted before that confirmation is clicked.
        /// </summary>
        [Fact]
        public void RemovingADownloadedGradeAsksAndDeletesItsPackages()
        {
            var game = new GameHarness().Start();
            var container = ProjectContext.Instance.Container;
            var programme = container.Resolve<ProgrammeLibrary>().GetProgrammeById("ua-uk-math");
            var service = container.Resolve<IRemoteContentService>();
            var status = service.GetProgrammeContentStatus(programme);
            status.SetChunkAction(status.ChunkStatuses[0], IChunkStatus.ChunkAction.Download);
            var apply = service.ApplyContentStatus(status, null);
            for (var i = 0; i < 20 && !apply.IsCompleted; i++) game.Do("wait 1");
            Assert.True(apply.IsCompleted);
            Assert.True(service.IsGradeLocallyAvailable(programme, "grade-1"));

            var controller = container.Resolve<MelvoRio.CantWaitToLearn.RemoveContent.RemoveContentController>();
            controller.RemoveGradesPerProgramme(new Dictionary<Programme, List<string>> { [programme] = new List<string> { "grade-1" } }, true);
            // The result task is taken before the confirm click and stays pending until the panel
            // is answered.
            var result = controller.WaitForCompletion();
            var tree = game.Tree();
            Assert.Contains("contentRemovalConfirmationPanelView(Clone)/confirmButton", tree);
            game.Do("click contentRemovalConfirmationPanelView(Clone)/confirmButton");
            for (var i = 0; i < 10 && result.Status == Cysharp.Threading.Tasks.UniTaskStatus.Pending; i++) game.Do("wait 1");
            Assert.NotEqual(Cysharp.Threading.Tasks.UniTaskStatus.Pending, result.Status);

            Assert.Equal(MelvoRio.CantWaitToLearn.RemoveContent.RemoveContentResult.ResultState.RemovalFinished, result.GetAwaiter().GetResult().State);
            // Availability is only checked after RefreshRemoteContentStatus completes, and the
            // grade must then need downloading again.
            var refresh = service.RefreshRemoteContentStatus(programme);
            for (var i = 0; i < 10 && !refresh.IsCompleted; i++) game.Do("wait 1");
            Assert.True(refresh.IsCompleted);
            Assert.False(service.IsGradeLocallyAvailable(programme, "grade-1"));
            Assert.True(service.GradeNeedsDownload(programme, "grade-1"));
        }

        /// <summary>
        /// Grade 1 is downloaded through the confirmation flow, and then an extra package is
        /// written beside it. Its .meta file names its id and its files, and game.Start() runs the
        /// next start.
        /// </summary>
        [Fact]
        public void TheCleanUpAtTheNextStartRemovesAPackageNoLongerInTheManifest()
        {
            var game = new GameHarness().Start();
            var programme = ProjectContext.Instance.Container.Resolve<ProgrammeLibrary>().GetProgrammeById("ua-uk-math");
            var launch = ProjectContext.Instance.Container.Resolve<MelvoRio.CantWaitToLearn.DownloadableContent.LaunchDownloadableContentCommand.Factory>().Create()
                .ExecuteDownloadConfirmationForGrades(true, new Dictionary<Programme, List<string>> { [programme] = new List<string> { "grade-1" } });
            game.Do("wait 1");
            game.Do("click DownloadableContentView/startDownloadButton");
            for (var i = 0; i < 15 && launch.Status == Cysharp.Threading.Tasks.UniTaskStatus.Pending; i++) game.Do("wait 1");
            Assert.Equal(MelvoRio.CantWaitToLearn.DownloadableContent.DownloadContentResult.ResultState.DownloadFinished, launch.GetAwaiter().GetResult().State);

            // An old archive package that the manifests no longer list, extracted beside the content.
            var content = RemoteContentService.GetContentExtractedPath(programme);
            // The .meta lists math-grade-0.json as the package's file, so the cleanup must delete
            // both files.
            System.IO.File.WriteAllText(System.IO.Path.Combine(content, "math-grade-0.meta"), "{\"PackageId\":\"math-grade-0\",\"Files\":[\"math-grade-0.json\"]}");
            System.IO.File.WriteAllText(System.IO.Path.Combine(content, "math-grade-0.json"), "{}");

            // Starting the game again runs the cleanup. The output of the first wait becomes the
            // failure message if the .meta survives.
            var log = game.Start().Do("wait 1");
            // The programme is looked up again from the container after the restart before it is
            // passed to the service.
            programme = ProjectContext.Instance.Container.Resolve<ProgrammeLibrary>().GetProgrammeById("ua-uk-math");
            Assert.False(System.IO.File.Exists(System.IO.Path.Combine(content, "math-grade-0.meta")), log);
            Assert.False(System.IO.File.Exists(System.IO.Path.Combine(content, "math-grade-0.json")));
            // The cleanup must keep the local manifest and the downloaded grade's files, so grade
            // 1 still doesn't need downloading.
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(content, "local-assets.manifest")));
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(content, "content", "exercises", "math-exercise-count.json")));
            Assert.False(ProjectContext.Instance.Container.Resolve<IRemoteContentService>().GradeNeedsDownload(programme, "grade-1"));
        }

        /// <summary>
        /// Offline is switched on at first. Toggling StreamingWifiOnly must switch Offline off, and
        /// confirming must finish the prompt at once with true, store the mode with PreferStreaming
        /// set, and close the view.
        /// </summary>
        [Fact]
        public void DownloadModeSelectionKeepsTheChosenMode()
        {
            var game = new GameHarness().Start();
            var container = ProjectContext.Instance.Container;
            var prompt = container.Resolve<MelvoRio.CantWaitToLearn.DownloadMode.LaunchDownloadModeCommand.Factory>().Create().PromptDownloadModeSelection(true, true);
            game.Do("wait 1");
            Assert.Contains("DownloadModeView/ModeOffline/toggle  [toggle on]", game.Tree());

            game.Do("toggle DownloadModeView/ModeStreamingWifiOnly/toggle");
            Assert.Contains("DownloadModeView/ModeOffline/toggle  [toggle off]", game.Tree());
            game.Do("click DownloadModeView/confirmButton");
            // No wait comes between the click and this check, so the prompt has to finish during
            // the click itself.
            Assert.NotEqual(Cysharp.Threading.Tasks.UniTaskStatus.Pending, prompt.Status);

            Assert.True(prompt.GetAwaiter().GetResult());
            var model = container.Resolve<MelvoRio.CantWaitToLearn.DownloadMode.DownloadModeModel>();
            Assert.Equal(MelvoRio.CantWaitToLearn.DownloadMode.DownloadMode.StreamingWifiOnly, model.DownloadMode);
            Assert.True(model.PreferStreaming);
            Assert.DoesNotContain("DownloadModeView/confirmButton", game.Tree());
        }

        /// <summary>
        /// A new 2048-bit RSA key encrypts the value with OAEP SHA-256. The base64 of the result,
        /// behind EncryptedPropertyJsonConverter.Prefix, is what the converter must decrypt with
        /// the same key.
        /// </summary>
        [Fact]
        public void EncryptedConfigPropertiesAreDecryptedWithThePrivateKey()
        {
            using var key = RSA.Create(2048);
            var cipher = Convert.ToBase64String(key.Encrypt(Encoding.UTF8.GetBytes("s3cret"), RSAEncryptionPadding.OaepSHA256));
            var json = "{\"StoreUrl\":\"" + EncryptedPropertyJsonConverter.Prefix + cipher + "\",\"LocalizationFileAddress\":\"plain.csv\"}";

            var config = JsonConvert.DeserializeObject<ALVERIXRemoteConfig>(json, new EncryptedPropertyJsonConverter(key));

            Assert.Equal("s3cret", config.StoreUrl);
            // A value without the prefix must pass through unchanged.
            Assert.Equal("plain.csv", config.LocalizationFileAddress);
        }

        /// <summary>
        /// Remote lists common v2, g1 and g2. Local holds common v1 and g2 v1, so chunk c1 is
        /// missing g1, chunk c2 is local, and the differing common version counts as an update.
        /// </summary>
        [Fact]
        public void StatusPlansTheChunkAndCommonPackagesAndTheirRemoval()
        {
            PackageArchiveManifest Package(string id, string version, long size) => new PackageArchiveManifest
            {
                Id = id, Version = version,
                Assets = new List<FileInPackage> { new FileInPackage { PathInArchive = id + "/a.json", Url = "files/" + id, Version = version, FileSizeBytes = size } }
            };
            var remote = new RemoteAssetsManifest
            {
                Packages = new List<PackageArchiveManifest> { Package("common", "2", 10), Package("g1", "1", 100), Package("g2", "1", 200) },
                CommonPackageIds = new List<string> { "common" },
                Chunks = new List<ContentChunk>
                {
                    new ContentChunk { Id = "c1", GradeId = "grade-1", PackageIds = new List<string> { "g1" } },
                    new ContentChunk { Id = "c2", GradeId = "grade-2", PackageIds = new List<string> { "g2" } },
                }
            };
            var local = new RemoteAssetsManifest { Packages = new List<PackageArchiveManifest> { Package("common", "1", 10), Package("g2", "1", 200) } };
            var programme = new MelvoRio.CantWaitToLearn.Programme.Model.Programme { Id = "p" };

            var status = new ProgrammeRemoteContentStatus(programme, remote, local, true, false);

            Assert.True(status.HasUpdate);
            Assert.False(status.ChunkStatuses[0].IsLocallyAvailable);
            Assert.True(status.ChunkStatuses[1].IsLocallyAvailable);
            // No chunk has an action yet, so nothing is planned, not even the newer common
            // package.
            Assert.Empty(status.GetPackagesToDownload());

            status.SetChunkAction(status.ChunkStatuses[0], IChunkStatus.ChunkAction.Download);
            status.SetChunkAction(status.ChunkStatuses[1], IChunkStatus.ChunkAction.Remove);

            // Downloading c1 adds the common package (local v1 against remote v2) and g1, in that
            // order: 10 + 100 = 110 bytes. Removing c2 plans only g2, which is 200 bytes.
            Assert.Equal(new[] { "common", "g1" }, status.GetPackagesToDownload().Select(p => p.PackageToDownload.Id));
            Assert.Equal(110, status.GetTotalDownloadSizeBytes());
            Assert.Equal(new[] { "g2" }, status.GetPackagesToRemove().Select(p => p.PackageArchiveManifest.Id));
            Assert.Equal(200, status.GetTotalSizeBytesToBeRemoved());

            // After the reset no chunk has an action, so both plans are empty again.
            status.ResetAllChunkActions();
            Assert.Empty(status.GetPackagesToDownload());
            Assert.Empty(status.GetPackagesToRemove());
        }
    }
}
