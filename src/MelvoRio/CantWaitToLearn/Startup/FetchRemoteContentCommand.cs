/*
 * Brings a programme's downloadable content archive onto the device and registers its folders as
 * content libraries. Prepare must run first: it downloads the manifest list, picks the
 * full-content entry and caches the raw JSON per programme. It sets TotalDownloadSizeBytes to zero
 * when that version is already unpacked. Offline, Prepare falls back to the cached manifest and
 * throws only if that version is not on disk. Execute then downloads the zip into a temp folder
 * when needed, replaces older unpacked versions, extracts the archive and registers each top-level
 * folder with PersistentContentService. ExecuteAsPromise wraps Execute for promise-based callers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Best.HTTP;
using Best.HTTP.Response;
using Best.HTTP.Shared.PlatformSupport.Memory;
using Cysharp.Threading.Tasks;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using RSG;
using UnityEngine;
using UnityEngine.Networking;
using MelvoRio.CantWaitToLearn.Content;
using MelvoRio.CantWaitToLearn.Utils;
using MelvoRio.CantWaitToLearn.FileSystem.Util;
using MelvoRio.CantWaitToLearn.Localization;
using MelvoRio.CantWaitToLearn.Network;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.RemoteContent;
using MelvoRio.CantWaitToLearn.Utils;
using Zenject;
using Encoding = System.Text.Encoding;

namespace MelvoRio.CantWaitToLearn.Startup
{
    /// <summary>
    /// Filled by JSON deserialization from the manifest list. Name is also the archive file name
    /// and, without its extension, the cache folder name. Version names the unpacked subfolder.
    /// </summary>
    [Serializable]
    public class RemoteContentManifest
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public string Address { get; set; }
        public float SizeBytes { get; set; }
    }

    public class FetchRemoteContentCommand
    {
        /// <summary>
        /// The raw manifest JSON is cached under CachePath/&lt;programme id&gt;/ with this name, so
        /// Prepare can still find a manifest offline.
        /// </summary>
        public const string ManifestCacheFilename = "ContentManifest.json";
        /// <summary>
        /// Manifest entries are matched by substring, so any entry whose Name contains this text
        /// qualifies, and the first such entry in the list wins.
        /// </summary>
        public const string FullContentDirectoryName = "full-content";

        /// <summary>
        /// Zero means Execute skips the download. The value stays zero when Prepare falls back to
        /// the cached manifest, because that fallback only succeeds when the content is already
        /// unpacked.
        /// </summary>
        public float TotalDownloadSizeBytes { get; private set; }
        public RemoteContentManifest FullContentManifest { get; private set; }

        protected PersistentContentService persistentContentService;
        protected RemoteContentHostConfig remoteContentHostConfig;
        protected ProgrammeLibrary programmeLibrary;
        protected LocalizationProvider localizationProvider;
        protected string hostUrl;
        protected string manifestEndpoint;

        /// <summary>
        /// Read on every use, so all cache paths follow whichever programme is current at call
        /// time. It is null when there is no library or no current programme.
        /// </summary>
        public string ProgrammeDirectoryName => programmeLibrary?.CurrentProgramme?.Id;

        [Inject]
        public FetchRemoteContentCommand(RemoteContentHostConfig remoteContentHostConfig, PersistentContentService persistentContentService, 
            ProgrammeLibrary programmeLibrary, LocalizationProvider localizationProvider)
        {
            this.remoteContentHostConfig = remoteContentHostConfig;
            this.persistentContentService = persistentContentService;
            this.programmeLibrary = programmeLibrary;
            this.localizationProvider = localizationProvider;

            // Unlike ProgrammeDirectoryName, the host address is captured only once, at
            // construction.
            hostUrl = programmeLibrary?.CurrentProgramme?.RemoteContentHostAddress;
            manifestEndpoint = remoteContentHostConfig.AssetsManifest;

            TotalDownloadSizeBytes = 0;
            FullContentManifest = null;
        }

        public async UniTask Prepare()
        {
            // Fetch remote manifest
            Uri uri = new Uri(UrlUtils.UrlCombine(hostUrl, manifestEndpoint));
            WebRequest request = new WebRequest(uri, HTTPMethods.Get);
            await request.Send();
            if (request.IsSuccess)
            {
                // Success, load and persist new manifest
                string manifestJson = request.Response.DataAsText;
                // For example, a list with entries named "lessons-extra.zip" and
                // "full-content.zip" yields the second. The whole raw JSON is cached, not just the
                // chosen entry, and LoadCachedContentManifest repeats the same lookup on it.
                FullContentManifest = JsonConvert.DeserializeObject<List<RemoteContentManifest>>(manifestJson).Find(entry => entry.Name.Contains(FullContentDirectoryName));
                CacheContentManifest(manifestJson);
                // IsLocallyAvailable only checks that the CachePath/<programme>/<name without
                // extension>/<version> directory exists. A new Version in the manifest therefore
                // makes the full SizeBytes count as the download size.
                TotalDownloadSizeBytes = IsLocallyAvailable(FullContentManifest) ? 0 : FullContentManifest.SizeBytes;
            }
            else
            {
                // Could not load the remote file due to network issues - no internet connection or server is unavailable.
                Debug.LogWarning($"[{GetType().Name}] Cannot send request due to network issue. State: {request.RequestState}. Code: {request.ResultStatusCode}. Exception: {request.RequestException?.Message}");

                // Fallback to a locally cached manifest, if available
                FullContentManifest = LoadCachedContentManifest();

                // Check for errors while fetching the remote manifest
                if (FullContentManifest == null || !IsLocallyAvailable(FullContentManifest))
                {
                    // Reached only when no usable local copy exists. A network problem becomes
                    // RequiredConnectionNotAvailableException, and any other failure rethrows the
                    // request's own exception.
                    if (request.ResultState == WebRequest.ResultStateType.NetworkIssue) {
                        throw new RequiredConnectionNotAvailableException();
                    }
                    else {
                        throw request.RequestException;
                    }
                }
            }
        }

        /// <summary>
        /// Creates the programme cache folder if needed and overwrites any earlier copy of the
        /// manifest.
        /// </summary>
        private void CacheContentManifest(string manifestJson)
        {
            string manifestCachePath = Path.Combine(PersistentContentService.CachePath, ProgrammeDirectoryName, ManifestCacheFilename);
            FileSystemUtils.EnsureDirectoryToFilePathExists(manifestCachePath);

            File.WriteAllText(manifestCachePath, manifestJson);
        }

        /// <summary>
        /// Returns null when nothing has been cached yet for the current programme.
        /// </summary>
        private RemoteContentManifest LoadCachedContentManifest()
        {
            string manifestCachePath = Path.Combine(PersistentContentService.CachePath, ProgrammeDirectoryName, ManifestCacheFilename);
            if (!File.Exists(manifestCachePath))
            {
                return null;
            }

            string manifestJson = File.ReadAllText(manifestCachePath);
            return JsonConvert.DeserializeObject<List<RemoteContentManifest>>(manifestJson).Find(entry => entry.Name.Contains(FullContentDirectoryName));
        }

        /// <param name="onDownloadProgress">Progress callback for the fetched content file</param>
        public async UniTask Execute(Action<float> onDownloadProgress = null, Action onDownloadComplete = null)
        {
            // Prepare must have set FullContentManifest before this runs, because both paths below
            // are derived from it.
            RemoteContentManifest fullContent = FullContentManifest;
            string downloadFilePath = GetDownloadFilePath(fullContent);
            string unpackedDirectoryPath = GetUnpackFilePath(fullContent);

            // If the chapter has already been downloaded, skip to unpacking stage
            if (TotalDownloadSizeBytes <= 0)
            {
                // Progress is reported as complete at once, so a caller's progress display still
                // reaches 1.0 when there is no download.
                onDownloadProgress?.Invoke(1.0f);
            }
            else
            {
                // Download file
                await DownloadAndUnpack(downloadFilePath, unpackedDirectoryPath, fullContent, onDownloadProgress, onDownloadComplete);
            }

            // Register the Content Libraries, based on the folder name, which is used on other systems (AssetBundleCatalog, LocalizationProvider)
            foreach (string directoryPath in Directory.GetDirectories(unpackedDirectoryPath))
            {
                // Each immediate subfolder of the unpacked version becomes a library named after
                // the folder. For example, .../full-content/3/lessons is registered as "lessons".
                var libraryName = Path.GetFileName(directoryPath);
                persistentContentService.SetContentLibraryPath(libraryName, directoryPath);
            }
        }

        /// <summary>
        /// Only the progress callback is forwarded; the download-complete callback of Execute is
        /// not reachable through this promise variant.
        /// </summary>
        public IPromise ExecuteAsPromise(Action<float> onProgress = null)
        {
            var promise = new Promise();
            // Not awaited; an exception from Execute rejects the promise.
            ExecuteAsyncWithPromise(onProgress, promise);

            return promise;
        }

        /// <summary>
        /// Returns the unpacked directory path. The download-complete callback fires after the file
        /// is fully written but before extraction begins.
        /// </summary>
        protected async UniTask<string> DownloadAndUnpack(string downloadedFilePath, string unpackedDirectoryPath, RemoteContentManifest remoteContent, 
            Action<float> onDownloadProgress, Action onDownloadComplete)
        {
            // Download content
            await DownloadContent(remoteContent, downloadedFilePath, progress => { onDownloadProgress?.Invoke(progress); });
            onDownloadComplete?.Invoke();

            // Clean up version directories and their content
            DirectoryInfo parentDirectory = Directory.GetParent(unpackedDirectoryPath);
            // The parent of CachePath/<programme>/<name>/<version> is the per-archive folder.
            // Deleting it recursively removes every previously unpacked version before the new one
            // is extracted.
            if (parentDirectory.Exists)
            {
                parentDirectory.Delete(true);
            }

            // Unpack content
            await UnpackContent(downloadedFilePath, unpackedDirectoryPath);

            // Clean up - every time we download/unpack new zip, so we delete the old
            File.Delete(downloadedFilePath);

            return unpackedDirectoryPath;
        }

        /// <summary>
        /// Streams the response straight into a file. The HTTP layer hands body segments to a
        /// blocking stream, and a thread-pool task drains them to disk while this method waits
        /// first for the request callback and then for that task.
        /// </summary>
        protected async UniTask DownloadContent(RemoteContentManifest remoteContent, string destinationFilePath, Action<float> onProgress)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(destinationFilePath));

            Uri uri = new Uri(UrlUtils.UrlCombine(hostUrl, remoteContent.Address));
            // FileMode.Create truncates any partial file left over from an earlier attempt.
            var fileStream = new FileStream(destinationFilePath, FileMode.Create);

            var isFinished = false;
            UniTask drainTask = UniTask.CompletedTask;
            // The completion callback only sets a flag; success is judged afterwards from the
            // request state and response. Progress is bytes received divided by content length, so
            // 25 of 200 bytes reports 0.125.
            var request = new HTTPRequest(uri, HTTPMethods.Get, (_, __) => isFinished = true)
            {
                DownloadSettings =
                {
                    DisableCache = true, // We're downloading to a filestream directly, so we don't need caching
                    OnDownloadProgress = (_, downloaded, length) => onProgress((float) downloaded / length)
                }
            };
            // Supplies a blocking stream whose segments a separate consumer takes as they arrive,
            // with buffering governed by ContentStreamMaxBuffered. The cast in OnDownloadStarted
            // relies on this factory.
            request.DownloadSettings.DownloadStreamFactory = (req, resp, handler) =>
                new BlockingDownloadContentStream(resp, req.DownloadSettings.ContentStreamMaxBuffered, handler);
            request.DownloadSettings.OnDownloadStarted = (req, resp, stream) =>
            {
                var blockingStream = (BlockingDownloadContentStream)stream;

                // drainTask is assigned only once the download starts. If the download never
                // starts, the earlier completed task is what gets awaited.
                drainTask = UniTask.RunOnThreadPool(() =>
                {
                    using (blockingStream)
                    {
                        // Loops until the stream reports completion, writing each taken segment by
                        // its offset and count.
                        while (!blockingStream.IsCompleted)
                        {
                            if (blockingStream.TryTake(out var segment))
                            {
                                try
                                {
                                    fileStream.Write(segment.Data, segment.Offset, segment.Count);
                                }
                                finally
                                {
                                    // Segments come from the shared buffer pool and are returned
                                    // even when the write throws.
                                    BufferPool.Release(segment.Data);
                                }
                            }
                        }
                    }
                });
            };
            try
            {
                // Send is not awaited; completion is observed through the isFinished flag, which
                // WaitUntil polls on later frames.
                request.Send();

                await UniTask.WaitUntil(() => isFinished);
                // Awaiting the drain task ensures every buffered segment is written before the
                // file is closed.
                await drainTask;
            }
            finally
            {
                fileStream.Close();
                fileStream.Dispose();

                // Any file left by an unfinished or unsuccessful request is removed, so it cannot
                // later pass for a complete archive. This runs even when one of the awaits above
                // threw.
                if (request.State != HTTPRequestStates.Finished || request.Response is not { IsSuccess: true })
                {
                    File.Delete(destinationFilePath);
                }
            }

            // The same check is repeated after the finally block, so failures surface as
            // RemoteContentDownloadException carrying the request state and response details.
            if (request.State != HTTPRequestStates.Finished || request.Response is not { IsSuccess: true })
            {
                throw new RemoteContentDownloadException(remoteContent, request);
            }
        }

        protected async UniTask UnpackContent(string sourceArchive, string destinationFolder)
        {
            // Note that the destinationFolder will probably be inside the StreamingAssets subtree, which cannot be written by Unity at runtime
            // That's why we'll use the persistent files directory - otherwise Android will not be able to save
            // content files downloaded from the server.

            // Create the destination directory
            Directory.CreateDirectory(destinationFolder);
            try
            {
                // Extraction runs on a thread-pool thread, keeping the main thread free while the
                // archive is written to disk.
                await UniTask.RunOnThreadPool(() =>
                {
                    // Unzip the archived bundle into the destination folder
                    var unzipper = new FastZip();
                    unzipper.ExtractZip(sourceArchive, destinationFolder, null);
                });
            }
            catch (Exception)
            {
                // If we fail to unpack - better to delete the folder. On next start it'll re-download the .zip
                Directory.Delete(destinationFolder, true);
                // Rethrown after cleanup, so DownloadAndUnpack stops before it deletes the
                // downloaded zip.
                throw;
            }
        }

        /// <summary>
        /// The archive is stored as CachePath/&lt;programme&gt;/download-temp/&lt;Name&gt;. A Name
        /// whose path segments lead elsewhere is rejected.
        /// </summary>
        protected string GetDownloadFilePath(RemoteContentManifest remoteContent)
        {
            string downloadDirectoryPath = Path.Combine(PersistentContentService.CachePath, ProgrammeDirectoryName, "download-temp");
            string downloadFilePath = Path.Combine(downloadDirectoryPath, remoteContent.Name);
            EnsureInsideDirectory(downloadDirectoryPath, downloadFilePath);
            return downloadFilePath;
        }

        /// <summary>
        /// Builds CachePath/&lt;programme&gt;/&lt;Name without extension&gt;/&lt;Version&gt;; for
        /// example, full-content.zip at version 12 gives .../full-content/12. Each level is checked
        /// to stay strictly inside the one above it.
        /// </summary>
        protected string GetUnpackFilePath(RemoteContentManifest remoteContent)
        {
            string programmeDirectoryPath = Path.Combine(PersistentContentService.CachePath, ProgrammeDirectoryName);
            string contentDirectoryPath = Path.Combine(programmeDirectoryPath, Path.GetFileNameWithoutExtension(remoteContent.Name));
            string unpackedDirectoryPath = Path.Combine(contentDirectoryPath, remoteContent.Version);
            EnsureInsideDirectory(programmeDirectoryPath, contentDirectoryPath);
            EnsureInsideDirectory(contentDirectoryPath, unpackedDirectoryPath);
            return unpackedDirectoryPath;
        }

        /// <summary>
        /// Compares full paths, with the base normalized to end in exactly one separator. So
        /// "/cache/prog/../other" resolves outside "/cache/prog/" and throws, as does a path equal
        /// to the base itself. A sibling like "/cache/programme" also fails the prefix test because
        /// of that trailing separator.
        /// </summary>
        private static void EnsureInsideDirectory(string baseDirectory, string path)
        {
            string fullBase = Path.GetFullPath(baseDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            if (!fullPath.StartsWith(fullBase, StringComparison.Ordinal) || fullPath.Length <= fullBase.Length)
            {
                throw new InvalidDataException($"Content path '{path}' is outside of '{baseDirectory}'.");
            }
        }

        /// <summary>
        /// The existence of the version directory is the only test; its contents are not checked.
        /// </summary>
        protected bool IsLocallyAvailable(RemoteContentManifest remoteContent)
        {
            return Directory.Exists(GetUnpackFilePath(remoteContent));
        }

        /// <summary>
        /// Method overload to enable using it as a promise.
        /// </summary>
        protected async UniTaskVoid ExecuteAsyncWithPromise(Action<float> onProgress, Promise promise)
        {
            try
            {
                await Execute(onProgress);
            }
            catch (Exception e)
            {
                // Returning right after rejecting ensures Resolve is only reached when Execute
                // completed without an exception.
                promise.Reject(e);
                return;
            }
            promise.Resolve();
        }

        public class Factory : PlaceholderFactory<FetchRemoteContentCommand>
        {
        }
    }

    /// <summary>
    /// The message combines the manifest entry name with the request state, exception message,
    /// status code and response message. Any of these prints empty when the request produced none.
    /// </summary>
    public class RemoteContentDownloadException : Exception
    {
        public RemoteContentDownloadException(RemoteContentManifest remoteContent, HTTPRequest request)
            : base($"Failed to download '{remoteContent.Name}'." +
                   $"Request error state: {request.State}. Exception: '{request.Exception?.Message}'." +
                   $" Status Code: {request.Response?.StatusCode}. Response Message: {request.Response?.Message}")
        {
        }

        /// <summary>
        /// This overload keeps the original exception as InnerException and also copies its message
        /// and stack trace into the message text.
        /// </summary>
        public RemoteContentDownloadException(RemoteContentManifest remoteContent, Exception innerException)
            : base($"Failed to download '{remoteContent.Name}'. Error from exception: '{innerException.Message}'." +
                   $" Stack trace: {innerException.StackTrace}", innerException)
        {
        }
    }
}
