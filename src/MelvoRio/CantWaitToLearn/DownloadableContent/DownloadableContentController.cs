using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Syvovo.Events;
using Syvovo.ScreenTransition;
using MelvoRio.CantWaitToLearn.App;
using MelvoRio.CantWaitToLearn.AppSupport;
using MelvoRio.CantWaitToLearn.BuildPipeline;
using MelvoRio.CantWaitToLearn.DownloadMode;
using MelvoRio.CantWaitToLearn.Localization;
using MelvoRio.CantWaitToLearn.Network;
using MelvoRio.CantWaitToLearn.Network.Events;
using MelvoRio.CantWaitToLearn.Programme.Model;
using MelvoRio.CantWaitToLearn.RemoteContent;
using MelvoRio.CantWaitToLearn.Utils;
using Zenject;
using UniRx;

namespace MelvoRio.CantWaitToLearn.DownloadableContent
{
    using Programme = MelvoRio.CantWaitToLearn.Programme.Model.Programme;

    /// <summary>
    /// Handles the menu where users can choose which programmes to download,
    /// or where users can confirm which programmes to download (when entering a programme without downloaded content)
    /// or update (when opening the app when new content is available).
    /// </summary>
    public class DownloadableContentController : UnityEngine.MonoBehaviour
    {
        [Inject] protected LocalizationProvider localizationProvider;
        [Inject] protected IEventDispatcher eventDispatcher;
        [Inject] protected ZenjectSceneLoader sceneLoader;
        [Inject] private AppScreenService appScreenService;
        [Inject(Id = LoaderInstances.GlobalLoader)] protected FadeLoaderView globalLoaderView;
        [Inject] private readonly IRemoteContentService remoteContentService;
        [Inject] private readonly ProgrammeLibrary programmeLibrary;
        [Inject] private DownloadableContentView view;
        [Inject] private DownloadModeModel downloadModeModel;
        [Inject] private readonly FeatureFlags featureFlags;

        /// <summary>
        /// Cached per-programme status for the open request; each Open method replaces it, and
        /// size, confirm state and cancel all read from it, so none of them may run before an Open
        /// method has filled it.
        /// </summary>
        private List<IProgrammeRemoteContentStatus> programmeStatuses;

        private UniTaskCompletionSource<DownloadContentResult> completionSource;
        /// <summary>
        /// Set by OpenDownloadConfirmationForGrades and reset when a new request starts, so only
        /// that request's cancel-confirmation button cancels outright instead of going back to the
        /// choose-content panel.
        /// </summary>
        private bool skipChooseContentPanel = false;
        private bool canContinueWithoutDownloading = false;

        // cancellation for in-app minigame(s)
        private UniTaskCompletionSource<bool> minigameCompletionSource = new UniTaskCompletionSource<bool>();
        /// <summary>
        /// Cancelled after every download or cancel and replaced when a new download starts, so
        /// each minigame wait gets a fresh token.
        /// </summary>
        private System.Threading.CancellationTokenSource cancellationTokenSource = new System.Threading.CancellationTokenSource();

        protected void Start()
        {
            Subscribe();
        }

        /// <summary>
        /// Opens the download content/update panel that allows users to choose the programmes
        /// they want to download, or want to update.
        /// </summary>
        /// <param name="canCancel">Whether to show the option to cancel</param>
        public async UniTask OpenDownloadSelection(bool canCancel, bool canContinueWithoutDownloading = false)
        {
            this.canContinueWithoutDownloading = canContinueWithoutDownloading;

            // Runs first so any earlier caller still waiting on WaitForCompletion is released with
            // Aborted before the shared status list is replaced.
            InitializeCompletionSource();

            // The refresh must finish before statuses are read, or sizes and GradeNeedsDownload
            // answers come from stale data.
            await UpdateRemoteContentStatus();

            InitializeProgrammeSelection();

            view.Show();
            view.ShowCancelButton(canCancel);
            view.ShowCancelConfirmationButton(true);
            view.ShowPanel(view.ChooseContentPanel);

            UpdateDownloadSize();
            UpdateConfirmState();
        }

        public async UniTask OpenPreSelectedDownload(bool canCancel, Dictionary<Programme, List<string>> gradesToDownloadPerProgramme)
        {
            InitializeCompletionSource();

            await UpdateRemoteContentStatus();

            InitializeProgrammeSelection();
            foreach(var gradesToDownload in gradesToDownloadPerProgramme)
            {
                var forceProgramme = gradesToDownload.Key;
                var gradeIds = gradesToDownload.Value;
                // Throws a NullReferenceException below if no selection view matches the
                // programme; a grade id with no matching toggle is skipped by the null check.
                var downloadSelectionView = view.DownloadSelectionViews.FirstOrDefault(selectionView => selectionView.ProgrammeContentStatus.Programme == forceProgramme);
                foreach(var gradeId in gradeIds)
                {
                    var toggle = downloadSelectionView.GradeToggles.FirstOrDefault(toggle => toggle.ChunkStatus.Chunk.GradeId == gradeId);
                    // Switching the toggle on fires the OnValueChanged subscription set up in
                    // InitializeProgrammeSelection, which marks the chunk for download and
                    // refreshes size and confirm state.
                    toggle?.ToggleOn(true);
                }
            }

            view.Show();
            view.ShowCancelButton(canCancel);
            view.ShowCancelConfirmationButton(true);
            view.ShowPanel(view.ChooseContentPanel);

            UpdateDownloadSize();
            UpdateConfirmState();
        }

        public async UniTask OpenDownloadConfirmationForGrades(bool canCancel, Dictionary<Programme, List<string>> gradesToDownloadPerProgramme)
        {
            InitializeCompletionSource();

            await UpdateRemoteContentStatus();

            // Statuses are built directly with no toggle views, so selection happens through
            // UpdateChunk instead of ToggleOn.
            programmeStatuses = programmeLibrary.Programmes
                .Select(p => remoteContentService.GetProgrammeContentStatus(p))
                .ToList();

            foreach (var programmeStatus in programmeStatuses)
            {
                if (gradesToDownloadPerProgramme.ContainsKey(programmeStatus.Programme))
                {
                    var gradesToDownload = gradesToDownloadPerProgramme[programmeStatus.Programme];

                    foreach (var chunkStatus in programmeStatus.ChunkStatuses)
                    {
                        var chunkGradeId = chunkStatus.Chunk.GradeId;
                        // A grade that is requested but already current is left as DoNothing, so
                        // it adds nothing to the shown size.
                        if (gradesToDownload.Contains(chunkGradeId) && remoteContentService.GradeNeedsDownload(programmeStatus.Programme, chunkGradeId))
                        {
                            UpdateChunk(programmeStatus, chunkStatus, IChunkStatus.ChunkAction.Download);
                        }
                    }
                }
            }

            skipChooseContentPanel = true;

            view.Show();
            view.ShowCancelButton(canCancel);
            view.ShowCancelConfirmationButton(canCancel);
            view.ShowPanel(view.DownloadConfirmationPanel);

            UpdateDownloadSize();
            UpdateConfirmState();
        }

        /// <summary>
        /// Opens the download content/update panel that allows users to update existing content.
        /// </summary>
        /// <param name="canCancel">Whether to show the option to cancel</param>
        public UniTask OpenUpdate(bool canCancel, IEnumerable<Programme> programmesToUpdate)
        {
            InitializeCompletionSource();

            // No remote refresh runs here, so the statuses reflect whatever the service last
            // cached; StartDownload refreshes again before applying.
            programmeStatuses = programmesToUpdate
                .Select(p => remoteContentService.GetProgrammeContentStatus(p))
                .ToList();

            foreach (var programmeStatus in programmeStatuses)
            {
                foreach (var chunkStatus in programmeStatus.ChunkStatuses)
                {
                    // Only content already on the device is queued, so an update never pulls
                    // grades that were not downloaded before.
                    if (chunkStatus.IsLocallyAvailable)
                    {
                        UpdateChunk(programmeStatus, chunkStatus, IChunkStatus.ChunkAction.Download);
                    }
                }
            }

            view.Show();
            view.ShowCancelButton(canCancel);
            view.ShowCancelConfirmationButton(canCancel);
            view.ShowPanel(view.DownloadConfirmationPanel);

            UpdateDownloadSize();
            UpdateConfirmState();

            return UniTask.CompletedTask;
        }

        /// <summary>
        /// Returns a task that is yielded upon completion of the download process.
        /// </summary>
        public UniTask<DownloadContentResult> WaitForCompletion()
        {
            // Without an open request, callers get an immediate Failed result instead of waiting
            // forever.
            return completionSource?.Task ?? UniTask.FromResult(new DownloadContentResult(DownloadContentResult.ResultState.Failed));
        }

        /// <summary>
        /// Closes the download content menu.
        /// </summary>
        public UniTask Close()
        {
            view.Hide();
            return UniTask.CompletedTask;
        }

        /// <summary>
        /// Initializes the completion source used to wait for a result with the download process.
        /// There can only be one active request for showing the download content menu. When this 
        /// methods creates a new source, it aborts any still active requests.
        /// </summary>
        private void InitializeCompletionSource()
        {
            // TrySetResult on a finished source would be ignored anyway; the pending check only
            // skips the call.
            if (completionSource != null && completionSource.Task.Status == UniTaskStatus.Pending)
            {
                completionSource.TrySetResult(new DownloadContentResult(DownloadContentResult.ResultState.Aborted));
            }

            completionSource = new UniTaskCompletionSource<DownloadContentResult>();
            skipChooseContentPanel = false;
        }

        /// <summary>
        /// Updates and caches the necessary information for showing which programmes can be downloaded,
        /// and what the current download status is. Also clears the previous data. Call this when navigating
        /// to another panel that is supposed to business of downloading.
        /// </summary>
        private void InitializeProgrammeSelection()
        {
            programmeStatuses = programmeLibrary.Programmes
                .Select(p => remoteContentService.GetProgrammeContentStatus(p))
                .ToList();

            // New toggle views are created each time, so each gets its own subscription below;
            // subscriptions end with this component's lifetime through AddTo.
            view.InitToggleStatusesForProgrammes(programmeStatuses, (gradeId, programme) => remoteContentService.GradeNeedsDownload(programme, gradeId));

            foreach (var selectionView in view.DownloadSelectionViews)
            {
                foreach (var gradeToggle in selectionView.GradeToggles)
                {
                    gradeToggle.OnValueChanged
                        .Subscribe(isOn =>
                        {
                            gradeToggle.ShowDownloadIcon(isOn);
                            UpdateChunk(selectionView.ProgrammeContentStatus, gradeToggle.ChunkStatus, isOn ? IChunkStatus.ChunkAction.Download : IChunkStatus.ChunkAction.None);
                        })
                        .AddTo(this);
                }
            }
        }

        /// <summary>
        /// Ensures database with remote content status is and up to date with what's on the remote servers and stored locally.
        /// </summary>
        private async UniTask UpdateRemoteContentStatus()
        {
            await remoteContentService.RefreshRemoteContentStatus(programmeLibrary.Programmes);
        }

        /// <summary>
        /// Updates the UI with the size that users will be downloading when confirming the action.
        /// </summary>
        private void UpdateDownloadSize()
        {
            var downloadSize = programmeStatuses.Sum(status => status.GetTotalDownloadSizeBytes());
            // Integer division of the byte total truncates, e.g. 5,000,000 bytes shows as 4 MB and
            // anything under 1,048,576 bytes shows as 0.
            view.UpdateDownloadSize(downloadSize / 1048576); // convert to MBytes
        }

        /// <summary>
        /// Updates the UI for whether the Confirm button should be shown or not.
        /// When there is data to download / updates to be made, or when continuing without downloading is allowed.
        /// </summary>
        private void UpdateConfirmState()
        {
            // Also shown when nothing needs downloading but local content exists or a chunk has a
            // pending action, so Confirm can finish with DownloadFinished and no transfer.
            var shouldShow = programmeStatuses.Sum(programmeStatus => programmeStatus.GetTotalDownloadSizeBytes()) > 0
                || programmeStatuses.SelectMany(programmeStatus => programmeStatus.ChunkStatuses)
                    .Any(chunkStatus => chunkStatus.IsLocallyAvailable || chunkStatus.ActionToPerform != IChunkStatus.ChunkAction.None)
                || canContinueWithoutDownloading;
            
            view.ShowConfirmButton(shouldShow);
        }

        /// <summary>
        /// Subscribes to the UI elements that can be clicked.
        /// </summary>
        private void Subscribe()
        {
            view.CancelButton.OnClickAsObservable()
                .Subscribe(_ => HandleCancel())
                .AddTo(this);

            view.ConfirmButton.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    var sizeToDownload = programmeStatuses.Sum(status => status.GetTotalDownloadSizeBytes());
					// A zero-byte selection skips the confirmation panel and finishes the request
					// right away.
					if (sizeToDownload > 0)
					{
                        view.ShowPanel(view.DownloadConfirmationPanel);
					}
					else
					{
                        completionSource?.TrySetResult(new DownloadContentResult(DownloadContentResult.ResultState.DownloadFinished));
                    }
                })
                .AddTo(this);

            view.CancelConfirmButton.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    if (skipChooseContentPanel)
                    {
                        HandleCancel();
                    }
                    else
                    {
                        view.ShowPanel(view.ChooseContentPanel);
                    }
                })
                .AddTo(this);

            view.StartDownloadButton.OnClickAsObservable()
                .Subscribe(_ => StartDownload().Forget())
                .AddTo(this);
        }

        private async UniTaskVoid StartDownload()
        {
            view.ResetView();

            // At least one download was started, always trigger a clean-up of unused content at app startup.
            PlayerPrefsUtils.SetBool(PlayerPrefBools.QueueCleanUnusedContentAtStartup, true);

            var state = DownloadContentResult.ResultState.Failed;
            var downloadedProgrammes = new List<Programme>();

            cancellationTokenSource.Dispose();
            cancellationTokenSource = new System.Threading.CancellationTokenSource();

            try
            {
                view.ShowPanel(view.DownloadProgressPanel);

                appScreenService.SetScreenNeverSleep(true);

                // final refresh of the content status to save correct sizes
                await remoteContentService.RefreshRemoteContentStatus(programmeStatuses.Select(status => status.Programme));

                // apply status for all programmes
                foreach (var status in programmeStatuses)
                {
                    var downloadText = string.Join(", ", status.ChunkStatuses
                        .Where(chunkStatus => chunkStatus.ActionToPerform == IChunkStatus.ChunkAction.Download)
                        .Select(chunkStatus => localizationProvider.GetTextFormat("caregiver-panel-user-card-grade", MelvoRio.CantWaitToLearn.Grades.Grade.NumberForId(chunkStatus.Chunk.GradeId))));
                    var programmeLabel = status.Programme.Label;

                    // Programmes are applied one after another; the progress callback may run off
                    // the main thread, so it switches back before touching the UI.
                    await remoteContentService.ApplyContentStatus(status, async progress =>
                    {
                        await UniTask.SwitchToMainThread();
                        view.UpdateDownloadProgress(progress, programmeLabel, downloadText);
                    });
                }

                view.EndMinigameOnDownloadComplete();
                view.ShouldReachFlock();

                // Wait for user to finish game or for 10 seconds. Whoever completes first will continue the flow
                var taskFinishGame = view.WaitForMinigameCompletionAsync(minigameCompletionSource, cancellationTokenSource.Token);
                var task10SecondsDelay = UniTask.Delay(System.TimeSpan.FromSeconds(10d));

                // Continues when the minigame ends or after 10 seconds, whichever comes first; the
                // other task is left running.
                await UniTask.WhenAny(taskFinishGame, task10SecondsDelay);

                state = DownloadContentResult.ResultState.DownloadFinished;
                // Every programme in the list is reported, including those whose chunks had no
                // action.
                downloadedProgrammes = programmeStatuses.Select(status => status.Programme).ToList();
            }
            catch (RequiredConnectionNotAvailableException)
            {
                state = DownloadContentResult.ResultState.Failed;
                eventDispatcher.DispatchEvent(new RequiredConnectionNotAvailableEvent());
            }
            catch (System.Exception)
            {
                eventDispatcher.DispatchEvent(new BlockingErrorEvent("generic-error-title", "generic-error-message", false));
                // After the error event the request finishes as Failed and the exception is rethrown.
                completionSource?.TrySetResult(new DownloadContentResult(DownloadContentResult.ResultState.Failed));
                throw;
            }
            finally
            {
                // Always undone so the device may sleep again after success, failure or exception.
                appScreenService.SetScreenNeverSleep(false);

                view.StopMusic();
                cancellationTokenSource.Cancel();
            }

            // Notify that the download finished
            completionSource?.TrySetResult(new DownloadContentResult(state, downloadedProgrammes));
        }

        private void UpdateChunk(IProgrammeRemoteContentStatus programmeStatus, IChunkStatus chunkStatus, IChunkStatus.ChunkAction action)
        {
            // The callback returns whether a package must be downloaded: non-streamable always,
            // streamable only when the user does not prefer streaming.
            programmeStatus.SetChunkAction(chunkStatus, action, (PackageArchiveManifest packageArchiveManifest) =>
            {
                if (!packageArchiveManifest.IsStreamable)
                {
                    return true;
                }

                if (packageArchiveManifest.IsStreamable && downloadModeModel.PreferStreaming)
                {
                    return false;
                }

                return true;
            });

            UpdateDownloadSize();
            UpdateConfirmState();
        }

        /// <summary>
        /// Handles the action for when the cancel button is clicked.
        /// </summary>
        private void HandleCancel()
        {
            // clear any selected downloads
            foreach (var programmeStatus in programmeStatuses)
            {
                // Pending actions are cleared so a later open does not reuse this selection.
                programmeStatus.ResetAllChunkActions();
            }

            completionSource?.TrySetResult(new DownloadContentResult(DownloadContentResult.ResultState.CancelledByUser));

            view.StopMusic();
            cancellationTokenSource.Cancel();
        }
    }
}
