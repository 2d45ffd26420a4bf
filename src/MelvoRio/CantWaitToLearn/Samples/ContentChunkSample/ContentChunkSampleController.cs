/*
 * Runs a sample scene for chunked content. On start it migrates the old cache, fetches remote
 * configuration, fills the programme library with enabled programmes, switches to the first one
 * and refreshes every programme's content status. Number keys then toggle chunks of the current
 * programme between download and remove, and Enter applies the chosen actions, shows progress and
 * loads the programme content. Labels show chunk statuses and pending downloads after each change.
 */
using System;
using System.Linq;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using MelvoRio.CantWaitToLearn.Grades;
using MelvoRio.CantWaitToLearn.Programme.Controller;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.Programme.Util;
using MelvoRio.CantWaitToLearn.RemoteConfiguration;
using MelvoRio.CantWaitToLearn.RemoteContent;
using Zenject;

namespace MelvoRio.CantWaitToLearn.Samples.ContentChunkSample {
    public class ContentChunkSampleController : MonoBehaviour {
        [Inject] private readonly RemoteConfigurationController remoteConfigurationController;
        [Inject] private readonly IRemoteContentService remoteContentService;
        [Inject] private readonly ProgrammeLibrary programmeLibrary;
        [Inject] private readonly RemoteConfigurationProvider remoteConfigurationProvider;
        [Inject] private readonly ContentCacheMigrator contentCacheMigrator;
        [Inject] private readonly ChangeProgrammeCommand.Factory changeProgrammeCommandFactory;

        [SerializeField] private TextMeshProUGUI progressLabel;
        [SerializeField] private TextMeshProUGUI contentStatusLabel;
        [SerializeField] private TextMeshProUGUI toDownloadLabel;

        /// <summary>
        /// Null until Start completes, and Update does nothing while it is null.
        /// </summary>
        private IProgrammeRemoteContentStatus programmeContentStatus;

        /// <summary>
        /// Equals 1024 × 1024. Integer division truncates, so 3,000,000 bytes shows as 2 MB.
        /// </summary>
        private const long BytesToMegaBytesFactor = 1048576;

        /// <summary>
        /// The steps depend on order: migrations run before the config fetch, and the library is
        /// filled before the programme change. Chunk manifest migration needs the current programme
        /// set by that change.
        /// </summary>
        protected async UniTaskVoid Start () {
            // Migrate old caching system
            await contentCacheMigrator.ExecuteMigrations();
            
            // Initialize application
            await remoteConfigurationController.FetchConfig();
            
            Programme.Model.Programme[] programmes = remoteConfigurationProvider.GetRemoteConfig().Programmes
                .Where(p => p.Enabled)
                .Select(ProgrammeMapper.ProgrammeFromConfig)
                .ToArray();
            
            programmeLibrary.ClearProgrammes();
            programmeLibrary.AddProgrammes(programmes);
            
            // With no enabled programmes this is null, and it is still passed to the change
            // command.
            string programmeId = programmes.FirstOrDefault()?.Id;
            await changeProgrammeCommandFactory.Create(programmeId).Execute();
            
            await contentCacheMigrator.ExecuteMigrateToChunksManifests(programmeLibrary.CurrentProgramme);

            // Maps grade numbers 1 to 4 to ids. The query is lazy, so it runs again for each
            // programme.
            var gradeIds = new[] { 1, 2, 3, 4 }.Select(gradeNumber => Grade.IdFromNumber(gradeNumber));
            foreach(Programme.Model.Programme programme in programmeLibrary.Programmes) {
                await remoteContentService.RefreshRemoteContentStatus(programme);
                foreach(string gradeId in gradeIds) {
                    remoteContentService.GradeNeedsDownload(programme, gradeId);
                }
            }

            programmeContentStatus = remoteContentService.GetProgrammeContentStatus(programmeLibrary.CurrentProgramme);
            LogProgrammeContentStatus(programmeContentStatus);
        }
        
        protected void Update() {
            if(programmeContentStatus == null) return;

            // Uses consecutive KeyCode values, so key 1 toggles chunk 0, key 2 toggles chunk 1,
            // and so on.
            const int firstKeyCode = (int) KeyCode.Alpha1;
            for(int i = 0; i < programmeContentStatus.ChunkStatuses.Count; i++) {
                if(Input.GetKeyDown((KeyCode) firstKeyCode + i)) {
                    ToggleChunkStatus(i);
                }
            }

            // Confirm runs without being awaited, so Update keeps running while content is
            // applied.
            if(Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) Confirm().Forget();
        }

        private void ToggleChunkStatus(int index) {
            if(index >= programmeContentStatus.ChunkStatuses.Count) return;

            var chunkStatus = programmeContentStatus.ChunkStatuses[index];
            // Chunks of a grade that still needs a download are left unchanged.
            if(remoteContentService.GradeNeedsDownload(programmeContentStatus.Programme, chunkStatus.Chunk.GradeId)) {
                return;
            }
            
            // Download becomes Remove, and any other action becomes Download.
            var chunkAction = chunkStatus.ActionToPerform == IChunkStatus.ChunkAction.Download
                ? IChunkStatus.ChunkAction.Remove
                : IChunkStatus.ChunkAction.Download;
            programmeContentStatus.SetChunkAction(chunkStatus, chunkAction);
            
            LogProgrammeContentStatus(programmeContentStatus);
        }

        private async UniTaskVoid Confirm() {
            // The callback rewrites the progress label. For example, TotalProgress01 of 0.456
            // shows as 46%, and sizes are shown in whole MB.
            await remoteContentService.ApplyContentStatus(programmeContentStatus, progress => {
                progressLabel.text = $"Progress: {progress.TotalProgress01 * 100f:0}%\n" +
                                     $"Step: {progress.Step}\n" +
                                     $"Download: {progress.DownloadedSizeBytes / BytesToMegaBytesFactor}/{progress.TotalDownloadSizeBytes / BytesToMegaBytesFactor}MB";
            });

            LogProgrammeContentStatus(programmeContentStatus);
            // Runs only after ApplyContentStatus has completed.
            remoteContentService.LoadProgrammeContent(programmeLibrary.CurrentProgramme);
        }

        private string ChunkStatusToString(IChunkStatus chunkStatus) {
            // An anonymous type's ToString gives a single line of the form { Id = …, PackageIds =
            // …, … }.
            return new {
                chunkStatus.Chunk.Id,
                PackageIds = string.Join(", ", chunkStatus.Chunk.PackageIds),
                chunkStatus.IsLocallyAvailable,
                chunkStatus.ActionToPerform
            }.ToString();
        }
        
        private string PackageToString(IProgrammeRemoteContentStatus.PackageDownloadInfo downloadPackageInfo) {
            var package = downloadPackageInfo.PackageToDownload;
            // Indented JSON puts each package on several lines of the download label.
            return JsonConvert.SerializeObject(new {
                PackageId = package.Id,
                Version = package.Version,
                Url = package.Url,
                DownloadSize = downloadPackageInfo.DownloadSizeBytes / BytesToMegaBytesFactor,
                FilesInPackage = downloadPackageInfo.IndividualFilesToDownload.Select(file => new {
                    Path = file.PathInArchive,
                    Version = file.Version,
                    Size = file.FileSizeBytes / BytesToMegaBytesFactor,
                }),
            }, Formatting.Indented);
        }

        private void LogProgrammeContentStatus(IProgrammeRemoteContentStatus programmeContentStatus) {
            string output = $"Content status for programme: {programmeContentStatus.Programme.Id}:" +
                            $"\n- Has update: {programmeContentStatus.HasUpdate}" +
                            $"\n- Has Critical update: {programmeContentStatus.HasCriticalUpdate}" +
                            "\n- Chunks status:\n" +
                            string.Join("\n", programmeContentStatus.ChunkStatuses.Select(status => ChunkStatusToString(status)));

            contentStatusLabel.text = output;

            // The heading shows the total download size in whole MB, followed by one JSON block
            // per package.
            string outputForDownload = $"To download ({programmeContentStatus.GetTotalDownloadSizeBytes() / BytesToMegaBytesFactor}MB):\n" +
                                       string.Join("\n", programmeContentStatus.GetPackagesToDownload().Select(p => PackageToString(p)));

            toDownloadLabel.text = outputForDownload;
        }
    }
}
