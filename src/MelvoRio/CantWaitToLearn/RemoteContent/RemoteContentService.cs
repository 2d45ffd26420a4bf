/*
 * Keeps each programme's downloaded content in step with a manifest published on that programme's
 * content host. RefreshRemoteContentStatus fetches the remote manifest, or falls back to a cached
 * copy when offline, and compares it with the local manifest. It keeps one status object per
 * programme, which every query method reads, so those methods answer false or log an error until a
 * refresh has run. ApplyContentStatus downloads into a temporary folder, then moves or unzips into
 * the programme's content folder, deletes the packages the status marks for removal and rewrites
 * the local manifest. LoadProgrammeContent then registers each extracted package folder with
 * PersistentContentService.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Best.HTTP;
using MelvoRio.CantWaitToLearn.Content;
using MelvoRio.CantWaitToLearn.DownloadMode;
using MelvoRio.CantWaitToLearn.FileSystem.Util;
using MelvoRio.CantWaitToLearn.Network;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.Utils;
using Zenject;
using Best.HTTP.Response;
using Best.HTTP.Shared.PlatformSupport.Memory;
using IEnumerableExtensions;

namespace MelvoRio.CantWaitToLearn.RemoteContent {
    using Programme = MelvoRio.CantWaitToLearn.Programme.Model.Programme;

    /// <summary>
    /// Paths are built from PersistentContentService.CachePath and the programme id. Transient
    /// downloads go to the programme's download-temp folder. Extracted packages, their .meta files
    /// and both manifest files go to its content folder.
    /// </summary>
    public class RemoteContentService : IRemoteContentService {
        /// <summary>
        /// ApplyContentStatus creates one instance per call and mutates it in place, so every
        /// onProgress callback receives the same object; a listener that needs a snapshot must copy
        /// the values out.
        /// </summary>
        public class ContentProgress : IRemoteContentService.IContentProgress {
            /// <summary>
            /// The weights add up to 1, so the total runs from 0 to 1. For example, with download
            /// finished, extraction at 0.5 and removal at 0, the total is 0.8 + 0.075 + 0 = 0.875.
            /// </summary>
            public float TotalProgress01 =>
                DownloadProgress01 * 0.8f + ExtractionProgress01 * 0.15f + RemovalProgress01 * 0.05f;
            public float DownloadProgress01 { get; internal set; }
            public float ExtractionProgress01 { get; internal set; }
            public float RemovalProgress01 { get; internal set; }
            public long RemovedSizeBytes { get; internal set; }
            public long DownloadedSizeBytes { get; internal set; }
            public long TotalDownloadSizeBytes { get; internal set; }
            public long TotalRemovalSizeBytes { get; internal set; }
            /// <summary>
            /// ApplyContentStatus sets Download, then Extraction, then Finish; while packages are
            /// being removed, Step still reads Extraction and only RemovalProgress01 advances.
            /// </summary>
            public IRemoteContentService.IContentProgress.ProgressStep Step { get; internal set; }
        }
        
        /// <summary>
        /// Filled by Zenject injection after construction, so the constructor must not use these
        /// fields.
        /// </summary>
        [Inject] private readonly RemoteContentHostConfig remoteContentHostConfig;
        [Inject] private readonly PersistentContentService persistentContentService;
        [Inject] private readonly DownloadModeModel downloadModeModel;
        
        /// <summary>
        /// Assigned by LoadProgrammeContent.
        /// </summary>
        public Programme CurrentProgramme { get; set; } = null!;

        /// <summary>
        /// Gets an entry either when a fetch succeeds or when GetAssetsManifestForProgramme loads
        /// remote-assets.manifest from disk.
        /// </summary>
        private Dictionary<Programme, RemoteAssetsManifest> remoteManifestsPerProgramme;
        /// <summary>
        /// Describes the packages actually installed in the content folder; ApplyContentStatus and
        /// DownloadDemoPackagesForProgramme rewrite it.
        /// </summary>
        private Dictionary<Programme, RemoteAssetsManifest> localManifestsPerProgramme;
        /// <summary>
        /// Created on a programme's first refresh and updated in place on later refreshes, so
        /// references handed out by GetProgrammeContentStatus stay current.
        /// </summary>
        private Dictionary<Programme, ProgrammeRemoteContentStatus> contentStatusPerProgramme;
        
        /// <summary>
        /// Both manifests sit in the content folder as files, so the directory scan in
        /// LoadProgrammeContent never mistakes them for packages.
        /// </summary>
        private const string LocalAssetsManifestFileName = "local-assets.manifest";
        private const string RemoteAssetsManifestFileName = "remote-assets.manifest";

        public RemoteContentService() {
            remoteManifestsPerProgramme = new Dictionary<Programme, RemoteAssetsManifest>();
            localManifestsPerProgramme = new Dictionary<Programme, RemoteAssetsManifest>();
            contentStatusPerProgramme = new Dictionary<Programme, ProgrammeRemoteContentStatus>();
        }

        /// <summary>
        /// Answers false for a programme that has never been refreshed.
        /// </summary>
        public bool HasProgrammeCriticalUpdate(Programme programme) {
            IProgrammeRemoteContentStatus status = GetProgrammeContentStatus(programme);
            return status != null && status.HasCriticalUpdate;
        }

        public IProgrammeRemoteContentStatus GetProgrammeContentStatus(Programme programme) {
            contentStatusPerProgramme.TryGetValue(programme, out var status);
            return status;
        }

        public bool IsGradeLocallyAvailable(Programme programme, string gradeId) {
            IProgrammeRemoteContentStatus status = GetProgrammeContentStatus(programme);
            if (status == null) {
                return false;
            }
            // Takes the first chunk whose GradeId matches; a grade with no chunk counts as not
            // available.
            var chunkStatus = status.ChunkStatuses.FirstOrDefault(status => status.Chunk.GradeId == gradeId);
            return chunkStatus != null && chunkStatus.IsLocallyAvailable;
        }

        /// <summary>
        /// Checks only the packages this grade needs, which are the common packages plus the grade
        /// chunk's packages. For example, with common {A} and chunk {B, C} where C is streamable, A
        /// and B are checked first. If streaming is preferred the method stops there; otherwise C
        /// is checked too.
        /// </summary>
        public bool GradeNeedsDownload(Programme programme, string gradeId) {
            IProgrammeRemoteContentStatus status = GetProgrammeContentStatus(programme);
            if (status == null) {
                UnityEngine.Debug.LogError($"[{GetType().Name}] GradeNeedsDownload called for unknown programme with id: {programme?.Id}");
                return false;
            }

            /* First make sure all targeted packages are locally available and up-to-date. */
            
            RemoteAssetsManifest assetManifest = GetAssetsManifestForProgramme(programme, false);
            // Common packages are always part of the target, even when no chunk matches the grade.
            IEnumerable<string> allTargetPackageIds = assetManifest.CommonPackageIds;

            var chunkStatus = status.ChunkStatuses.FirstOrDefault(status => status.Chunk.GradeId == gradeId);
            if (chunkStatus != null) {
                // Union drops ids that appear both in the common list and in the chunk.
                allTargetPackageIds = allTargetPackageIds.Union(chunkStatus.Chunk.PackageIds);
            }

            // Both sequences are lazy and are re-evaluated by each availability check below.
            var allTargetPackages = allTargetPackageIds.Select(packageId => assetManifest.GetPackageById(packageId));
            var strictlyDownloadedTargetPackages = allTargetPackages.Where(package => !package.IsStreamable);
            
            // Check if strictly downloaded packages (or archives within) are not available or lack the latest content, hence need update.
            if (!status.ArePackagesLocallyAvailableAndUpToDate(strictlyDownloadedTargetPackages)) {
                // A missing or outdated non-streamable package forces a download whatever the
                // download mode.
                return true;
            }
            
            // If we don't have to download it all (and we've already checked min strict dependencies above)
            if (downloadModeModel.PreferStreaming) {
                // Streamable packages may be fetched on demand, so they do not force a download
                // here.
                return false;
            }

            // Check if all targeted packages are available or lack the latest content, hence need update.
            return !status.ArePackagesLocallyAvailableAndUpToDate(allTargetPackages);
        }

        /// <summary>
        /// Follows GradeNeedsDownload but limits the target to the common packages. It passes
        /// package ids to ArePackagesLocallyAvailable instead of package objects to the up-to-date
        /// variant.
        /// </summary>
        public bool CommonPackagesNeedDownload(Programme programme) {
            IProgrammeRemoteContentStatus status = GetProgrammeContentStatus(programme);
            if (status == null) {
                UnityEngine.Debug.LogError($"[{GetType().Name}] CommonPackagesNeedDownload called for unknown programme with id: {programme?.Id}");
                return false;
            }

            /* First make sure all targeted packages are locally available and up-to-date. */
            
            RemoteAssetsManifest assetManifest = GetAssetsManifestForProgramme(programme, false);
            IEnumerable<string> allTargetPackageIds = assetManifest.CommonPackageIds;

            var allTargetPackages = allTargetPackageIds.Select(packageId => assetManifest.GetPackageById(packageId));
            var strictlyDownloadedTargetPackages = allTargetPackages.Where(package => !package.IsStreamable);
            
            // Check if strictly downloaded packages (or archives within) are not available or lack the latest content, hence need update.
            if (!status.ArePackagesLocallyAvailable(strictlyDownloadedTargetPackages.Select(package => package.Id))) {
                return true;
            }
            
            // If we don't have to download it all (and we've already checked min strict dependencies above)
            if (downloadModeModel.PreferStreaming) {
                return false;
            }

            // Check if all targeted packages are available or lack the latest content, hence need update.
            return !status.ArePackagesLocallyAvailable(allTargetPackageIds);
        }

        /// <summary>
        /// Refreshes run one after another; an exception from one programme stops the remaining
        /// ones.
        /// </summary>
        public async Task RefreshRemoteContentStatus(IEnumerable<Programme> programmes) {
            foreach (var programme in programmes) {
                await RefreshRemoteContentStatus(programme);
            }
        }

        /// <summary>
        /// The local manifest is read first because it serves both as the last fallback and as
        /// input to the status comparison.
        /// </summary>
        public async Task RefreshRemoteContentStatus(Programme programme) {
            var localAssetsManifest = GetAssetsManifestForProgramme(programme, true);
            RemoteAssetsManifest remoteAssetsManifest;
            bool isRemoteAvailable;
            try {
                remoteAssetsManifest = await FetchRemoteAssetsManifestForProgramme(programme);
                // Caches the fresh manifest and writes it to disk, so a later offline refresh can
                // fall back to it.
                remoteManifestsPerProgramme[programme] = remoteAssetsManifest;
                PersistAssetsManifest(programme, remoteAssetsManifest, false);
                isRemoteAvailable = true;
            }
            catch (RequiredConnectionNotAvailableException) {
                // Offline fallback order: cached remote manifest (memory, then
                // remote-assets.manifest), then the local manifest itself. isRemoteAvailable=false
                // is passed on to the status.
                remoteAssetsManifest = GetAssetsManifestForProgramme(programme, false) ?? localAssetsManifest;
                isRemoteAvailable = false;

                if (remoteAssetsManifest == null) {
                    UnityEngine.Debug.LogWarning($"[{GetType().Name}] Could not refresh remote content status for Programme {programme.Id} - also no cached available! A network connection is required.");
                    // With no manifest at all a status cannot be built, so the connection
                    // exception propagates to the caller.
                    throw;
                }
            }

            // The constructor and UpdateStatus receive the same arguments, so a status that was
            // just created is updated once more with identical data.
            if (!contentStatusPerProgramme.TryGetValue(programme, out var contentStatus)) {
                contentStatus = new ProgrammeRemoteContentStatus(programme, remoteAssetsManifest, localAssetsManifest, isRemoteAvailable, downloadModeModel.PreferStreaming);
                contentStatusPerProgramme[programme] = contentStatus;
            }
            contentStatus.UpdateStatus(remoteAssetsManifest, localAssetsManifest, isRemoteAvailable, downloadModeModel.PreferStreaming);
        }

        /// <summary>
        /// Needs a prior refresh, because it reads the remote manifest from the cache or disk. It
        /// works in a fixed order: download all files, extract or move them, remove outdated
        /// packages, then rewrite the local manifest and status. If any step throws, the temporary
        /// folder is still deleted, but the manifest and status are left untouched.
        /// </summary>
        public async Task ApplyContentStatus(IProgrammeRemoteContentStatus status, Action<IRemoteContentService.IContentProgress> onProgress,
            System.Threading.CancellationToken cancellationToken = default) {
            Programme programme = status.Programme;
            // Both lists come from the status as it was computed by the last refresh.
            var packageDownloadInfos = status.GetPackagesToDownload();
            var packageRemoveInfos = status.GetPackagesToRemove();
            
            long totalSizeToDownload = status.GetTotalDownloadSizeBytes();
            long totalSizeToRemove = status.GetTotalSizeBytesToBeRemoved();
            RemoteAssetsManifest remoteAssetsManifest = GetAssetsManifestForProgramme(programme, false);
            // Every download goes under this temporary folder, which the finally block below
            // deletes.
            string programmeDownloadPath = GetDownloadDirectoryPath(programme);
            
            var progress = new ContentProgress();
            try {
                /* Download */
                progress.TotalDownloadSizeBytes = totalSizeToDownload;
                progress.Step = IRemoteContentService.IContentProgress.ProgressStep.Download;
                onProgress?.Invoke(progress);
                
                // Lazy, and enumerated twice: once for downloading and once for moving the files.
                var packagesWithIndividualFilesToDownload = packageDownloadInfos.Where(info => info.IsIndividualDownload);
                foreach (var info in packagesWithIndividualFilesToDownload) {
                    // Each package gets its own subfolder named after its id, and
                    // MoveIndividualFiles later reads from the same path.
                    string packageDownloadPath = CombineWithinDirectory(programmeDownloadPath, info.PackageToDownload.Id);
                    await DownloadIndividualFiles(info.IndividualFilesToDownload, programme.RemoteContentHostAddress,
                        packageDownloadPath, deltaBytes => {
                            // The download callbacks report byte deltas, so the fraction is
                            // accumulated. For example, 250 bytes of a 1000-byte total add 0.25.
                            progress.DownloadProgress01 += deltaBytes / (float)totalSizeToDownload;
                            progress.DownloadedSizeBytes += deltaBytes;
                            onProgress?.Invoke(progress);
                        }, cancellationToken);
                }

                // Materialised once so that download and extraction work on the same package list.
                var fullPackagesToDownload = packageDownloadInfos
                    .Where(info => !info.IsIndividualDownload)
                    .Select(info => info.PackageToDownload)
                    .ToList();
                await DownloadPackages(fullPackagesToDownload, programme.RemoteContentHostAddress, programmeDownloadPath, deltaBytes => {
                    progress.DownloadProgress01 += deltaBytes / (float)totalSizeToDownload;
                    progress.DownloadedSizeBytes += deltaBytes;
                    onProgress?.Invoke(progress);
                }, cancellationToken);
                // Snapped to 1 so the total is exact even after float rounding or when nothing was
                // downloaded.
                progress.DownloadProgress01 = 1;

                /* Extraction */
                progress.Step = IRemoteContentService.IContentProgress.ProgressStep.Extraction;
                onProgress?.Invoke(progress);
                // The count is every individual file plus every download entry. For example, two
                // individual packages of three files each plus one full package give 6 + 3 = 9, so
                // each moved file adds 1/9.
                var totalToExtract =
                    (packageDownloadInfos.SelectMany(info => info.IndividualFilesToDownload)).Count() +
                    packageDownloadInfos.Count();
                
                foreach (var info in packagesWithIndividualFilesToDownload) {
                    string packageDownloadPath = CombineWithinDirectory(programmeDownloadPath, info.PackageToDownload.Id);
                    await MoveIndividualFiles(info.IndividualFilesToDownload, programme, packageDownloadPath, (int delta) => {
                        progress.ExtractionProgress01 += delta / (float)totalToExtract;
                        onProgress?.Invoke(progress);
                    });
                }
                
                await ExtractPackages(fullPackagesToDownload, programme, programmeDownloadPath,
                    progressValue => {
                        // Assigned rather than added, because ExtractPackages already reports one
                        // overall fraction across all archives.
                        progress.ExtractionProgress01 = progressValue.fraction;
                        onProgress?.Invoke(progress);
                    });
                
                progress.ExtractionProgress01 = 1;
                
                /* Removal */
                var packagesToRemove = packageRemoveInfos.Select(info => info.PackageArchiveManifest).ToList();
                
                progress.TotalRemovalSizeBytes = totalSizeToRemove;
                await RemovePackages(packagesToRemove, programme, deltaBytes => {
                    progress.RemovalProgress01 += deltaBytes / (float)totalSizeToRemove;
                    progress.RemovedSizeBytes += deltaBytes;
                    onProgress?.Invoke(progress);
                });
                progress.RemovalProgress01 = 1;
            }
            finally {
                // Runs on success, failure and cancellation alike, so partial downloads never
                // survive into the next apply.
                if (Directory.Exists(programmeDownloadPath)) {
                    Directory.Delete(programmeDownloadPath, recursive: true);
                }
            }
            
            /* Update manifest and status */
            var packageIdsThatHaveBeenRemoved = packageRemoveInfos.Select(package => package.PackageArchiveManifest.Id);
            // Reached only if every step succeeded. A missing local manifest starts empty, as on a
            // first install.
            RemoteAssetsManifest localAssetsManifest = GetAssetsManifestForProgramme(programme, true) ?? new RemoteAssetsManifest();
            // The new package list is the freshly downloaded packages plus local packages that
            // were not re-downloaded, minus the removed ids. For example, local {A, B, C} with B
            // downloaded and C removed gives {B, A}.
            var stillExistingPackages = localAssetsManifest.Packages?
                .Where(localPackage => !packageDownloadInfos.Any(p => p.PackageToDownload.Id == localPackage.Id)) ?? new List<PackageArchiveManifest>();
            // Common package ids and chunks are copied from the remote manifest, so the local
            // manifest mirrors the remote layout.
            localAssetsManifest.CommonPackageIds = remoteAssetsManifest.CommonPackageIds.ToList();
            localAssetsManifest.Chunks = remoteAssetsManifest.Chunks.ToList();
            localAssetsManifest.Packages = packageDownloadInfos.Select(info => info.PackageToDownload).Concat(stillExistingPackages)
                .Where(package => !packageIdsThatHaveBeenRemoved.Contains(package.Id)).ToList();
            PersistAssetsManifest(programme, localAssetsManifest, true);
            ((ProgrammeRemoteContentStatus)status).UpdateStatus(remoteAssetsManifest, localAssetsManifest, status.IsRemoteAvailable, downloadModeModel.PreferStreaming);
            // Clears every pending chunk action so the same changes are not applied again.
            foreach (var chunkStatus in status.ChunkStatuses) {
                status.SetChunkAction(chunkStatus, IChunkStatus.ChunkAction.None);
            }

            /* Finish */
            progress.Step = IRemoteContentService.IContentProgress.ProgressStep.Finish;
            onProgress?.Invoke(progress);
        }

        /// <summary>
        /// The content folder must exist, or Directory.GetDirectories throws.
        /// </summary>
        public void LoadProgrammeContent(Programme programme) {
            CurrentProgramme = programme;
            // Detect all packages that have been extracted to the local folder, and register their paths in the PersistentContentService.
            var directories = Directory.GetDirectories(GetContentExtractedPath(programme));
            foreach (var directory in directories) {
                // Each top-level folder name in the content folder is taken as a package id; files
                // such as manifests and .meta files are skipped.
                var packageId = Path.GetFileName(directory);
                persistentContentService.SetContentLibraryPath(packageId, directory);
            }
        }

        public async Task DownloadDemoPackagesForProgramme(Programme programme) {
            string programmeDownloadPath = GetDownloadDirectoryPath(programme);
            try {
                // Throws KeyNotFoundException when no remote manifest is cached in memory; the
                // catch below logs that error.
                RemoteAssetsManifest remoteManifest = remoteManifestsPerProgramme[programme];

                await DownloadPackages(remoteManifest.DemoPackages, programme.RemoteContentHostAddress,
                    programmeDownloadPath, _ => { });
                await ExtractPackages(remoteManifest.DemoPackages, programme,
                    programmeDownloadPath, _ => { });

                RemoteAssetsManifest localAssetsManifest = GetAssetsManifestForProgramme(programme, true) ?? new RemoteAssetsManifest();
                // Demo entries are replaced rather than merged: existing packages with a demo id
                // are dropped, then the remote demo packages are appended.
                localAssetsManifest.DemoPackageIds = remoteManifest.DemoPackageIds;
                localAssetsManifest.Packages = localAssetsManifest.Packages.Where(package => !remoteManifest.DemoPackageIds.Contains(package.Id)).ToList();
                localAssetsManifest.Packages.AddRange(remoteManifest.DemoPackages);
                PersistAssetsManifest(programme, localAssetsManifest, true);
            }
            catch (Exception e) {
                UnityEngine.Debug.LogError(e);
            }
            finally {
                if (Directory.Exists(programmeDownloadPath)) {
                    Directory.Delete(programmeDownloadPath, recursive: true);
                }
            }
        }

        /// <summary>
        /// A network-level failure becomes RequiredConnectionNotAvailableException, which
        /// RefreshRemoteContentStatus catches to fall back to cached manifests. Any other failure,
        /// such as an HTTP error status, propagates out of the refresh.
        /// </summary>
        private async Task<RemoteAssetsManifest> FetchRemoteAssetsManifestForProgramme(Programme programme) {
            string assetsManifestUrl = UrlUtils.UrlCombine(programme.RemoteContentHostAddress, remoteContentHostConfig.AssetsManifest);
            Uri absoluteUri = new Uri(assetsManifestUrl);
            var request = new WebRequest(absoluteUri, HTTPMethods.Get);
            await request.Send();
            if (request.IsSuccess) {
                // Parses the response body as JSON into RemoteAssetsManifest with Json.NET.
                var manifest = JsonConvert.DeserializeObject<RemoteAssetsManifest>(request.Response.DataAsText);
                return manifest;
            } else {
                if (request.ResultState == WebRequest.ResultStateType.NetworkIssue) {
                    UnityEngine.Debug.LogWarning($"[{GetType().Name}] Fail to request {request.Request.Current}; Request State: {request.Request.State}; Result?: {request.Response?.StatusCode} {request.Response?.Message}; Exception: {request.RequestException?.GetType().Name} - {request.RequestException?.Message}");
                    throw new RequiredConnectionNotAvailableException();
                }
                throw request.RequestException ?? new AssetsManifestRequestException(assetsManifestUrl, request);
            }
        }

        /// <summary>
        /// Downloads one package at a time; each archive is saved under the package id without an
        /// extension, which is the name ExtractPackages later opens.
        /// </summary>
        private async Task DownloadPackages(IEnumerable<PackageArchiveManifest> packagesToDownload,
            string hostAddress, string destinationPath, Action<long> onProgress,
            System.Threading.CancellationToken cancellationToken = default) {
            foreach (var package in packagesToDownload) {
                string url = UrlUtils.UrlCombine(hostAddress, package.Url);
                string downloadDestinationPath = CombineWithinDirectory(destinationPath, package.Id);
                await DownloadFile(url, downloadDestinationPath, (downloaded, fileSize, delta) => { onProgress.Invoke(delta); }, cancellationToken);

                // Checks the file size against ArchiveSizeBytes. A short or oversized file is
                // reported as a connection loss, so callers handle it the same way as a dropped
                // download.
                if (new FileInfo(downloadDestinationPath).Length != package.ArchiveSizeBytes) {
                    UnityEngine.Debug.LogError(
                        $"[{GetType().Name}] Downloaded archive '{package.Id}' from '{url}' has size {new FileInfo(downloadDestinationPath).Length} bytes, but manifest expects {package.ArchiveSizeBytes} bytes!");
                    throw new RequiredConnectionNotAvailableException();
                }
            }
        }
        
        /// <summary>
        /// Files are saved at their PathInArchive below the package's temporary folder, which keeps
        /// the archive's relative layout for the move step.
        /// </summary>
        private async Task DownloadIndividualFiles(IEnumerable<FileInPackage> individualFiles,
            string hostAddress, string destinationPath, Action<long> onProgress,
            System.Threading.CancellationToken cancellationToken = default) {
            foreach (var fileInPackage in individualFiles) {
                string url = UrlUtils.UrlCombine(hostAddress, fileInPackage.Url);
                string downloadDestinationPath = CombineWithinDirectory(destinationPath, fileInPackage.PathInArchive);
                await DownloadFile(url, downloadDestinationPath,
                    (downloaded, fileSize, delta) => onProgress.Invoke(delta), cancellationToken);
            }
        }
        
        /// <summary>
        /// Each file gets the same relative path in the content folder that it had under
        /// downloadPath, and the destination's folders are created first.
        /// </summary>
        private async Task MoveIndividualFiles(IEnumerable<FileInPackage> individualFiles, Programme programme, string downloadPath,
            Action<int> onProgress) {
            string contentPath = GetContentExtractedPath(programme);
            foreach (var fileInPackage in individualFiles) {
                string sourcePath = CombineWithinDirectory(downloadPath, fileInPackage.PathInArchive);
                string destinationPath = CombineWithinDirectory(contentPath, fileInPackage.PathInArchive);
                FileSystemUtils.EnsureDirectoryToFilePathExists(destinationPath);
                // Copy with overwrite followed by delete stands in for a move and replaces an
                // existing file of the same name; the blocking I/O runs on the thread pool.
                await UniTask.RunOnThreadPool(() => {
                    File.Copy(sourcePath, destinationPath, true);
                    File.Delete(sourcePath);
                });
                // Reports one file per call, matching the per-file count used for totalToExtract.
                onProgress.Invoke(1);
            }
        }
        
        /// <summary>
        /// Progress is weighted by archive size. For example, with archives of 300 and 100 bytes
        /// (400 in total), halfway through the second archive the fraction is (300 + 50) / 400 =
        /// 0.875.
        /// </summary>
        private async Task ExtractPackages(IEnumerable<PackageArchiveManifest> packagesToExtract, Programme programme,
            string packagesPath, Action<Progress> onProgress) {
            long totalArchiveSizeBytes = packagesToExtract.Sum(package => package.ArchiveSizeBytes);
            string extractDestinationPath = GetContentExtractedPath(programme);
            float totalPackageSizeExtracted = 0f;
            // The index from WithIndex is discarded; only the package is used.
            foreach (var (package, _) in packagesToExtract.WithIndex()) {
                long packageSizeBytes = package.ArchiveSizeBytes;
                string packagePath = CombineWithinDirectory(packagesPath, package.Id);
                var archiveMeta = await ExtractPackageArchive(package, packagePath, extractDestinationPath, progess => {
                    float fractionalSizeDownloaded = packageSizeBytes * progess.fraction;
                    float totalFraction = (totalPackageSizeExtracted + fractionalSizeDownloaded) / totalArchiveSizeBytes;
                    onProgress?.Invoke(new Progress() {
                        percentage = totalFraction * 100f,
                        fraction = totalFraction
                    });
                });
                // The .meta file lists the extracted file names next to the content. RemovePackage
                // deletes it again.
                PersistArchiveMeta(programme, archiveMeta);
                // Once extracted, the archive is deleted at once rather than when the temporary
                // folder is cleaned up.
                File.Delete(packagePath);
                totalPackageSizeExtracted += packageSizeBytes;
            }
            // Invoked directly rather than with ?., so callers must pass a non-null callback.
            onProgress(new Progress() { percentage = 100f, fraction = 1f });
        }
        
        /// <summary>
        /// Removes packages one after another, passing on each removed byte count.
        /// </summary>
        private async Task RemovePackages(IEnumerable<PackageArchiveManifest> packagesToRemove, Programme programme, Action<long> onProgress) {
            foreach (var package in packagesToRemove) {
                await RemovePackage(programme, package, removedSizeBytes => {
                    onProgress(removedSizeBytes);
                });
            }
        }

        /// <summary>
        /// Throws InvalidDataException when relativePath resolves outside baseDirectory. For
        /// example, with base "/c/p/content", "a/b.png" passes, but "../x" resolves to "/c/p/x" and
        /// throws. A rooted relativePath replaces the base in Path.Combine, so it passes only if it
        /// lies inside the base.
        /// </summary>
        private static string CombineWithinDirectory(string baseDirectory, string relativePath) {
            string baseFullPath = Path.GetFullPath(string.IsNullOrEmpty(baseDirectory) ? "." : baseDirectory);
            // The returned path is the plain combination, not the normalised one, so it keeps
            // baseDirectory's relative or absolute form.
            string combinedPath = Path.Combine(baseDirectory, relativePath);
            string fullPath = Path.GetFullPath(Path.Combine(baseFullPath, relativePath));
            // The trailing separator keeps a sibling such as "/c/p/content2" from passing the
            // prefix check against "/c/p/content".
            string basePrefix = baseFullPath.EndsWith(Path.DirectorySeparatorChar.ToString())
                ? baseFullPath
                : baseFullPath + Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(basePrefix, StringComparison.Ordinal)) {
                throw new InvalidDataException($"Path '{relativePath}' resolves outside of '{baseDirectory}'.");
            }
            return combinedPath;
        }

        private string GetProgrammeLocalDirectoryPath(Programme programme) => Path.Combine(PersistentContentService.CachePath, programme.Id);

        private string GetDownloadDirectoryPath(Programme programme) =>
            Path.Combine(GetProgrammeLocalDirectoryPath(programme), "download-temp");

        /// <summary>
        /// The in-memory entry wins unless forceLoadFromPersistency is set. A loaded file is
        /// cached, so later changes to the returned object are shared by every caller.
        /// </summary>
        public RemoteAssetsManifest GetAssetsManifestForProgramme(Programme programme, bool isLocal, bool forceLoadFromPersistency = false) {
            var manifestsDictionary = isLocal ? localManifestsPerProgramme : remoteManifestsPerProgramme;
            if (!forceLoadFromPersistency && manifestsDictionary.TryGetValue(programme, out var loadedManifest)) {
                return loadedManifest;
            }

            string persistenceFilePath = isLocal ? GetLocalAssetsManifestFilePath(programme) : GetRemoteAssetsManifestFilePath(programme);
            loadedManifest = persistentContentService.LoadJson<RemoteAssetsManifest>(persistenceFilePath);
            // A missing file is not cached as null, so the next call reads the disk again.
            if (loadedManifest == null) {
                return null;
            }
            manifestsDictionary[programme] = loadedManifest;
            return loadedManifest;
        }

        /// <summary>
        /// Writes indented JSON to disk and leaves the in-memory dictionaries as they are. Callers
        /// that changed the cached object keep memory and file in step.
        /// </summary>
        public void PersistAssetsManifest(Programme programme, RemoteAssetsManifest assetsManifest, bool isLocal) {
            string persistenceFilePath = isLocal ? GetLocalAssetsManifestFilePath(programme) : GetRemoteAssetsManifestFilePath(programme);
            FileSystemUtils.EnsureDirectoryToFilePathExists(persistenceFilePath);
            File.WriteAllText(persistenceFilePath, JsonConvert.SerializeObject(assetsManifest, Formatting.Indented));
        }
        
        /// <summary>
        /// The file is named after the package id and placed in the content folder, beside the
        /// extracted files.
        /// </summary>
        public void PersistArchiveMeta(Programme programme, PackageArchiveMeta meta) {
            string persistenceFilePath =
                CombineWithinDirectory(GetContentExtractedPath(programme), meta.PackageId + ".meta");
            FileSystemUtils.EnsureDirectoryToFilePathExists(persistenceFilePath);
            File.WriteAllText(persistenceFilePath, JsonConvert.SerializeObject(meta, Formatting.Indented));
        }
        
        public static string GetContentExtractedPath(Programme programme) => Path.Combine(PersistentContentService.CachePath, programme.Id, "content");

        public static string GetLocalAssetsManifestFilePath(Programme programme) =>
            Path.Combine(GetContentExtractedPath(programme), LocalAssetsManifestFileName);
        
        public static string GetRemoteAssetsManifestFilePath(Programme programme) =>
            Path.Combine(GetContentExtractedPath(programme), RemoteAssetsManifestFileName);

        /// <summary>
        /// Streams the response straight into the file on a worker thread. The call ends when the
        /// request completes or when no progress arrives for isAliveTimeout seconds. Any unfinished
        /// or unsuccessful result deletes the file and throws
        /// RequiredConnectionNotAvailableException.
        /// </summary>
        private async UniTask DownloadFile(string url, string destinationFilePath, Action<long, long, long> onProgress,
            System.Threading.CancellationToken cancellationToken = default) {
            string fileName = Path.GetFileName(destinationFilePath);
            Directory.CreateDirectory(Path.GetDirectoryName(destinationFilePath));
            Uri absoluteUri = new Uri(url);

            /* Sending file contents directly to file stream. */
            var fileStream = new FileStream(destinationFilePath, FileMode.Create);
            // Inactivity limit in seconds, measured with UnityEngine.Time.time since the last
            // progress callback.
            const float isAliveTimeout = 60f;
            bool isFinished = false;
            long previousDownloaded = 0;
            float lastIsAliveTime = UnityEngine.Time.time;
            
            void OnRequestFinished(HTTPRequest req, HTTPResponse resp) {
                isFinished = true;
            }

            // The library reports cumulative bytes, and the callback receives the difference. For
            // example, reports of 100 then 250 give deltas of 100 and 150.
            void OnDownloadProgress(HTTPRequest a, long downloaded, long length) {
                long delta = downloaded - previousDownloaded;
                previousDownloaded = downloaded;
                lastIsAliveTime = UnityEngine.Time.time;
                onProgress?.Invoke(downloaded, length, delta);
            }

            UniTask drainTask = UniTask.CompletedTask;
            // Detaching the blocking stream leaves its consumption to the drain task below, which
            // writes each buffered segment to the file in arrival order.
            void OnDownloadStarted(HTTPRequest req, HTTPResponse resp, DownloadContentStream stream) {
                var blockingStream = (BlockingDownloadContentStream)stream;
                blockingStream.IsDetached = true;
                drainTask = UniTask.RunOnThreadPool(() => {
                    try {
                        // The loop polls until the stream is marked complete; TryTake returns
                        // false when no segment is waiting yet.
                        while (!blockingStream.IsCompleted) {
                            if (blockingStream.TryTake(out var segment)) {
                                try {
                                    fileStream.Write(segment.Data, segment.Offset, segment.Count);
                                }
                                finally {
                                    // Each segment's buffer goes back to the library's pool after
                                    // the write, even when writing throws.
                                    BufferPool.Release(segment);
                                }
                            }
                        }
                    }
                    finally {
                        blockingStream.Dispose();
                    }
                });
            }

            var httpRequest = new HTTPRequest(absoluteUri, OnRequestFinished) {
                DownloadSettings = {
                    OnDownloadProgress = OnDownloadProgress,
                    DownloadStreamFactory = (req, resp, bufferAvailableHandler) => new BlockingDownloadContentStream(resp, req.DownloadSettings.ContentStreamMaxBuffered, bufferAvailableHandler),
                    OnDownloadStarted = OnDownloadStarted,
                    DisableCache = true
                },
                TimeoutSettings = {
                    Timeout = TimeSpan.FromHours(24)
                }
            };
            httpRequest.Send();

            // Also true once the inactivity limit is reached, so the wait ends on stalls as well
            // as on completion.
            bool IsFinished() => isFinished || UnityEngine.Time.time - lastIsAliveTime >= isAliveTimeout; 
            try {
                await UniTask.WaitUntil(IsFinished, PlayerLoopTiming.Update, cancellationToken);

                // The wait ended through inactivity, so the request is aborted and the state check
                // below treats it as a failure.
                if (!isFinished) {
                    UnityEngine.Debug.LogWarning($"[{GetType().Name}] Download timeout! Did not receive any progress for {isAliveTimeout:0} seconds. Aborting request...");
                    httpRequest.Abort();
                }
                
                // Awaited before the file is closed, so every segment is on disk before the size
                // check in DownloadPackages.
                await drainTask;
            }
            catch {
                // Cancellation or any other exception aborts the request before it is rethrown, so
                // the transfer stops.
                httpRequest.Abort();
                throw;
            }
            finally {
                // Not sure if it's needed, but I figured since we're sending directly to file stream, we should make sure nothing else is being written to it before closing...
                fileStream.Close();
                fileStream.Dispose();
            }

            // A partial file is deleted so that the size check and later extraction never see it.
            if (httpRequest.State != HTTPRequestStates.Finished || httpRequest.Response == null || !httpRequest.Response.IsSuccess) {
                if (File.Exists(destinationFilePath)) File.Delete(destinationFilePath);
                
                UnityEngine.Debug.LogWarning($"[{GetType().Name}] Failed to download {httpRequest.CurrentUri}; Request State: {httpRequest.State}; Result?: {httpRequest.Response?.StatusCode} {httpRequest.Response?.Message}; Exception: {httpRequest.Exception?.GetType().Name} - {httpRequest.Exception?.Message}");
                throw new RequiredConnectionNotAvailableException();
            }
        }

        /// <summary>
        /// Runs on the thread pool in three passes over the archive: count the entries for
        /// progress, extract into destinationFolder, then reopen it to list file entries for the
        /// returned meta.
        /// </summary>
        private async Task<PackageArchiveMeta> ExtractPackageArchive(PackageArchiveManifest package, string sourceArchive, string destinationFolder,
            Action<Progress> onProgress) {
            Directory.CreateDirectory(destinationFolder);
            // Treats only Windows players and the Windows editor as case-insensitive.
            bool fileSystemIsCaseInsensitive = UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsPlayer || UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WindowsEditor;
            var archiveMeta = await UniTask.RunOnThreadPool(() => {
                var zip =
                    new ICSharpCode.SharpZipLib.Zip.ZipFile(sourceArchive); // Count the number of files in this .zip file to get the total to extract
                // The entry count is the denominator for the per-file progress fraction below.
                long numberOfFilesInZip = zip.Count;
                float numberOfFilesExtracted = 0; // Number of files unpacked so far
                zip.Close();

                var events = new ICSharpCode.SharpZipLib.Zip.FastZipEvents();

                events.ProcessFile = delegate(object sender, ICSharpCode.SharpZipLib.Core.ScanEventArgs args) {
                    numberOfFilesExtracted++;
                    float fraction = numberOfFilesExtracted / numberOfFilesInZip;
                    onProgress?.Invoke(new Progress() {
                        percentage = fraction * 100f,
                        fraction = fraction
                    });
                };

                var fsZip = new ICSharpCode.SharpZipLib.Zip.FastZip(events);
                // Prompt mode consults the callback before each existing file is overwritten. The
                // callback always returns true, so existing files are replaced.
                fsZip.ExtractZip(sourceArchive, destinationFolder, ICSharpCode.SharpZipLib.Zip.FastZip.Overwrite.Prompt,
                    (string file) => {
                        /* If a file system is case in-sensitive and an updated version of an asset has a name mismatch (upper-
                         * vs -lowercase etc.) in character casing, overwriting with a `FastZip.Overwrite.Always` mode won't
                         * work on this file system and may lead to undefined behaviour and file corruption.
                         * (E.g. delete the file before overwriting it)
                         */
                        if (fileSystemIsCaseInsensitive) {
                            // On a case-insensitive file system the existing file is deleted
                            // first, so the new name's casing is used.
                            File.Delete(file);
                        }

                        return true;
                    }, null, null, false);

                // Only file entries go into the meta; directory entries are skipped.
                var zip2 = new ICSharpCode.SharpZipLib.Zip.ZipFile(sourceArchive);
                var archiveMeta = new PackageArchiveMeta() {
                    PackageId = package.Id
                };
                foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry entry in zip2) {
                    if (entry.IsFile)
                        archiveMeta.Files.Add(entry.Name);
                }
                zip2.Close();

                return archiveMeta;
            });
            return archiveMeta;
        }

        /// <summary>
        /// Runs synchronously and returns a completed task. Failed deletions are logged and
        /// skipped, and their size is still reported, so the removal progress reaches its total.
        /// </summary>
        private UniTask RemovePackage(Programme programme, PackageArchiveManifest package, Action<long> onProgress) {
            // A package with an asset list is removed file by file; otherwise its folder (or file)
            // named after the id is deleted from the content folder.
            if (package.Assets.Any()) {
                /* The package contains individual assets */
                foreach (var asset in package.Assets) {
                    string filePath = CombineWithinDirectory(GetContentExtractedPath(programme), asset.PathInArchive);
                    try {
                        File.Delete(filePath);
                    }
                    catch (Exception e) {
                        UnityEngine.Debug.LogError(
                            $"[{GetType().Name}] Exception whilst removing individual asset at {filePath}. Exception: {e}");
                    }

                    // Progress grows by each asset's FileSizeBytes, which totalSizeToRemove is
                    // expected to match.
                    onProgress(asset.FileSizeBytes);
                }
            }
            else {
                /* The package is a full archive of assets */
                string fileName = package.Id;
                // A folder is removed recursively; otherwise a file of that name is deleted, which
                // does not throw when the file is missing.
                string filePath = CombineWithinDirectory(GetContentExtractedPath(programme), fileName);
                try {
                    if (Directory.Exists(filePath)) Directory.Delete(filePath, recursive: true);
                    else File.Delete(filePath);
                }
                catch (Exception e) {
                    UnityEngine.Debug.LogError(
                        $"[{GetType().Name}] Exception whilst removing package at {filePath}. Exception: {e}");
                }

                // The whole archive size is reported in one step for a full package.
                onProgress(package.ArchiveSizeBytes);
            }
            
            /* Remove the package meta file */
            var metaFilePath = CombineWithinDirectory(GetContentExtractedPath(programme), package.Id + ".meta");
            try {
                File.Delete(metaFilePath);
            }
            catch (Exception e) {
                UnityEngine.Debug.LogError(
                    $"[{GetType().Name}] Exception whilst removing package meta file at {metaFilePath}. Exception: {e}");
            }
            
            return UniTask.CompletedTask;
        }
        
        /// <summary>
        /// Extraction progress passed between the unzip helpers; percentage is always fraction
        /// multiplied by 100.
        /// </summary>
        public struct Progress {
            public float percentage;
            public float fraction;
        }
    }
}
