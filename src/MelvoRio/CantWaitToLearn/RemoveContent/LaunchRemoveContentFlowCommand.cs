/*
 * Frees local content storage and hands streamable content to the removal controller, with the
 * global loader shown while each flow runs. Each public flow first refreshes remote content status
 * for every programme in the library, then builds a status object per programme.
 * RemoveUnusedContent works on a thread pool thread: for each programme it works out which files
 * in the cached content folder the local manifest still needs, and deletes the rest. It returns to
 * the main thread before hiding the loader. PromptRemoveAllStreamableChunks collects the grade ids
 * of local, fully streamable chunks, passes them to the controller and returns the controller's
 * result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Syvovo.Events;
using Syvovo.ScreenTransition;
using UnityEngine;
using MelvoRio.CantWaitToLearn.App;
using MelvoRio.CantWaitToLearn.Content;
using MelvoRio.CantWaitToLearn.DownloadMode;
using MelvoRio.CantWaitToLearn.FileSystem.Util;
using MelvoRio.CantWaitToLearn.Programme.Controller;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.RemoteContent;
using MelvoRio.CantWaitToLearn.User.Providers;
using Zenject;

namespace MelvoRio.CantWaitToLearn.RemoveContent {
    public class LaunchRemoveContentFlowCommand {
        [Inject] protected RemoveContentController removeContentController;
        [Inject] protected IEventDispatcher eventDispatcher;
        /// <summary>
        /// The shared fade loader bound under the global loader id, shown at the start of each
        /// public flow.
        /// </summary>
        [Inject(Id = LoaderInstances.GlobalLoader)] protected FadeLoaderView globalLoaderView;
        [Inject] protected ProgrammeLibrary programmeLibrary;
        [Inject] protected ResetCurrentProgrammeContentCommand.Factory resetCurrentProgrammeContentFactory;
        [Inject] protected ProgressProvider progressProvider;
        [Inject] protected RemoteContentService remoteContentService;
        [Inject] protected DownloadModeModel downloadModeModel;

        /// <summary>
        /// Deletes cached files that no kept package refers to, and rewrites each local manifest so
        /// it lists only the kept packages.
        /// </summary>
        public async UniTask RemoveUnusedContent() {
            await globalLoaderView.ShowAsync();
            
            string cachePath = PersistentContentService.CachePath;
            Stopwatch stopwatch = new Stopwatch();

            // Status is refreshed before the statuses and manifests below are read, so they
            // reflect the latest remote data.
            await UpdateRemoteContentStatus();
            var programmeStatuses = programmeLibrary.Programmes
                .Select(p => remoteContentService.GetProgrammeContentStatus(p))
                .ToList();

            // Captured before the switch to the thread pool; the loop below uses only this local
            // copy.
            var preferStreaming = downloadModeModel.PreferStreaming;
            
            stopwatch.Start();

            // File enumeration and deletion below run on a thread pool thread; code added before
            // SwitchToMainThread must not call Unity main-thread APIs.
            await UniTask.SwitchToThreadPool();

            foreach(var status in programmeStatuses) {
                // Resolves to the cache path, then the programme id, then a content folder.
                string programmeContentPath = FileSystemUtils.GetFullPathFromCombinedPaths(cachePath, status.Programme.Id, "content");
                
                // The second argument selects the local manifest (true) or the remote manifest
                // (false), as it is used throughout this class.
                RemoteAssetsManifest localManifest = remoteContentService.GetAssetsManifestForProgramme(status.Programme, true);
                RemoteAssetsManifest remoteManifest = remoteContentService.GetAssetsManifestForProgramme(status.Programme, false);
                
                // With no local manifest, no package is tracked. Every top-level file except
                // *.manifest files is deleted, and subfolders are left alone.
                if(localManifest == null) {
                    // Manifest not found, nothing is downloaded
                    if(Directory.Exists(programmeContentPath)) {
                        IEnumerable<string> loseManifests = Directory.EnumerateFiles(programmeContentPath, "*.manifest", SearchOption.TopDirectoryOnly);

                        var allFilesInProgramme = Directory.EnumerateFiles(programmeContentPath, "*.*", SearchOption.TopDirectoryOnly);

                        var filesToRemove = allFilesInProgramme.AsEnumerable().Except(loseManifests);
                        
                        foreach(string fileToRemove in filesToRemove) {
                            File.Delete(fileToRemove);
                        }
                    }
                    continue;
                }

                // Starts from every locally recorded package. When streaming is preferred,
                // packages that the remote manifest marks streamable are dropped, so their files
                // become deletable. Except matches them by PackageArchiveManifest equality.
                var packageManifestToPersist = localManifest.Packages;
                if(preferStreaming) {
                    var streamablePackages = remoteManifest.Packages.Where(package => package.IsStreamable);
                    packageManifestToPersist = packageManifestToPersist.Except(streamablePackages).ToList();
                }
                
                // Collects every path that must survive: loose manifest files, each kept package's
                // .meta file, and the files that the meta or the manifest lists.
                var validPathsList = new List<string>();
                var localManifestLooseFiles = Directory.EnumerateFiles(programmeContentPath, "*.manifest", SearchOption.TopDirectoryOnly);
                foreach(string localManifestFile in localManifestLooseFiles) {
                    validPathsList.Add(FileSystemUtils.GetFullPathFromCombinedPaths(programmeContentPath, localManifestFile));
                }

                foreach(PackageArchiveManifest packageArchiveManifest in packageManifestToPersist) {
                    // For example, a package with id p1 maps to p1.meta inside the content folder,
                    // and that file is always kept.
                    string requiredMetaFile = FileSystemUtils.GetFullPathFromCombinedPaths(programmeContentPath, packageArchiveManifest.Id + ".meta");
                    validPathsList.Add(requiredMetaFile);

                    // If the meta file exists, its Files list (relative to the content folder)
                    // decides what to keep. Otherwise the manifest's asset paths are used, or,
                    // when there are none, a directory lookup by package id.
                    if(File.Exists(requiredMetaFile)) {
                        var packageMeta = JsonConvert.DeserializeObject<PackageArchiveMeta>(File.ReadAllText(requiredMetaFile));
                        var files = packageMeta.Files.Select(relativeFilePath => FileSystemUtils.GetFullPathFromCombinedPaths(programmeContentPath, relativeFilePath));
                        validPathsList.AddRange(files);

                    }
                    else {
                        IEnumerable<string> filesToKeep;
                        if(packageArchiveManifest.Assets.Any()) {
                            var filePaths = packageArchiveManifest.Assets.Select(asset => FileSystemUtils.GetFullPathFromCombinedPaths(programmeContentPath, asset.PathInArchive));
                            validPathsList.AddRange(filePaths);
                        }
                        else {
                            filesToKeep = Directory.EnumerateFiles(programmeContentPath, packageArchiveManifest.Id + "/*.*", SearchOption.TopDirectoryOnly);
                            validPathsList.AddRange(filesToKeep);
                        }
                    }
                }

                // Removes the duplicates that arise when packages share files or paths are added
                // twice.
                validPathsList = validPathsList.Distinct().ToList();

                // The trimmed package list is written back before any file is deleted, so the
                // persisted manifest no longer names packages whose files go next.
                localManifest.Packages = packageManifestToPersist;
                remoteContentService.PersistAssetsManifest(status.Programme, localManifest, true);

                // Only top-level files are candidates. Any file whose path string does not exactly
                // match an entry in validPathsList is deleted.
                var filePathsToRemove = Directory.EnumerateFiles(programmeContentPath, "*.*", SearchOption.TopDirectoryOnly).Except(validPathsList);
                int numFilesRemoved = 0;
                long totalRemovedSize = 0;
                foreach(string filePathToRemove in filePathsToRemove) {
                    var fileInfo = new FileInfo(filePathToRemove);
                    long fileSize = fileInfo.Length;
                    File.Delete(filePathToRemove);
                    
                    numFilesRemoved++;
                    totalRemovedSize += fileSize;
                }
            }
            
            stopwatch.Stop();
            
            // Returns to the main thread before the loader view is touched.
            await UniTask.SwitchToMainThread();
            await globalLoaderView.HideAsync();
        }
        
        /// <summary>
        /// Marks, across all programmes that have a local manifest, the grades of locally
        /// available, fully streamable chunks for removal. It then waits for the controller's
        /// outcome.
        /// </summary>
        public async UniTask<RemoveContentResult> PromptRemoveAllStreamableChunks() {
            await globalLoaderView.ShowAsync();
            await UpdateRemoteContentStatus();

            var programmesStatuses = programmeLibrary.Programmes
                .Select(p => remoteContentService.GetProgrammeContentStatus(p))
                .ToList();

            var gradesPerProgramme = new Dictionary<Programme.Model.Programme, List<string>>();

            foreach(var programmeStatus in programmesStatuses) {
                // A programme without a local manifest has nothing downloaded and gets no entry in
                // the map.
                if(remoteContentService.GetAssetsManifestForProgramme(programmeStatus.Programme, true) == null) continue;
                
                var programmeManifest = remoteContentService.GetAssetsManifestForProgramme(programmeStatus.Programme, false);
                // A chunk qualifies only if it is locally available and every package it
                // references is streamable in the remote manifest. A chunk with no package ids
                // passes All, so it qualifies whenever it is local.
                var locallyAvailableChunksToCheckStreamability = programmeStatus.ChunkStatuses
                    .Where(chunkStatus => chunkStatus.Chunk.PackageIds.Select(packageId => programmeManifest.GetPackageById(packageId)).All(package => package.IsStreamable))
                    .Where(chunkStatus => chunkStatus.IsLocallyAvailable);

                // Not deduplicated, so a grade with several qualifying chunks appears once per
                // chunk. A programme with none gets an empty list.
                var gradeIdsThatHaveStreamableChunks = locallyAvailableChunksToCheckStreamability
                    .Select(chunk => chunk.Chunk.GradeId)
                    .ToList();

                gradesPerProgramme.Add(programmeStatus.Programme, gradeIdsThatHaveStreamableChunks);
            }
            
            await removeContentController.RemoveGradesPerProgramme(gradesPerProgramme, true);
            await globalLoaderView.HideAsync();

            return await WaitAndClose();
        }
        
        private async UniTask UpdateRemoteContentStatus() {
            await remoteContentService.RefreshRemoteContentStatus(programmeLibrary.Programmes);
        }

        /// <summary>
        /// Waits for the controller to report a result, then shows the loader again while closing
        /// the controller. This method never hides the loader.
        /// </summary>
        private async UniTask<RemoveContentResult> WaitAndClose() {
            var result = await removeContentController.WaitForCompletion();
            await globalLoaderView.ShowAsync();
            await removeContentController.Close();
            return result;
        }
        
        /// <summary>
        /// Bound as transient in RemoveContentInstaller, so each Create returns a new, injected
        /// instance.
        /// </summary>
        public class Factory : PlaceholderFactory<LaunchRemoveContentFlowCommand> {}
    }
}
