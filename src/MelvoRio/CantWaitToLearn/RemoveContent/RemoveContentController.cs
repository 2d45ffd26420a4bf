/*
 * Runs a grade-removal request. RemoveGradesPerProgramme marks the chunks of the listed grades
 * Remove on each programme's status and shows the size to be freed. The confirm button then
 * applies every status in turn, while cancel resets the marks. The outcome arrives through
 * WaitForCompletion, whose task comes from one completion source; a new request resolves the open
 * one as Aborted, and Close hides both panels.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using UniRx;
using UnityEngine;
using MelvoRio.CantWaitToLearn.RemoteContent;
using Zenject;

namespace MelvoRio.CantWaitToLearn.RemoveContent
{
    using Programme = MelvoRio.CantWaitToLearn.Programme.Model.Programme;

    /// <summary>
    /// Marks the chunks of the given grades for removal, asks for confirmation, then applies the
    /// statuses. One request at a time; a new one aborts the one still open.
    /// </summary>
    public class RemoveContentController : MonoBehaviour
    {
        [Inject] private readonly IRemoteContentService remoteContentService;
        [Inject] private readonly ContentRemovalConfirmationPanelView confirmationPanel;
        [Inject] private readonly ContentRemovalProgressPanelView progressPanel;

        /// <summary>
        /// Resolved per request by confirm, cancel, a newer request or a zero-size request;
        /// TrySetResult ignores any later attempt.
        /// </summary>
        private UniTaskCompletionSource<RemoveContentResult> completionSource;
        private List<IProgrammeRemoteContentStatus> statuses = new List<IProgrammeRemoteContentStatus>();

        private void Start()
        {
            confirmationPanel.ConfirmButton.OnClickAsObservable().Subscribe(_ => StartRemoval().Forget()).AddTo(this);
            confirmationPanel.CancelButton.OnClickAsObservable().Subscribe(_ =>
            {
                foreach (var status in statuses) status.ResetAllChunkActions();
                completionSource?.TrySetResult(new RemoveContentResult(RemoveContentResult.ResultState.CancelledByUser));
            }).AddTo(this);
        }

        public UniTask RemoveGradesPerProgramme(Dictionary<Programme, List<string>> gradesPerProgramme, bool canCancel)
        {
            // An open request is resolved as Aborted before it is replaced, so anything waiting on
            // it is not left pending.
            completionSource?.TrySetResult(new RemoveContentResult(RemoveContentResult.ResultState.Aborted));
            completionSource = new UniTaskCompletionSource<RemoveContentResult>();
            statuses = new List<IProgrammeRemoteContentStatus>();
            foreach (var pair in gradesPerProgramme)
            {
                var status = remoteContentService.GetProgrammeContentStatus(pair.Key);
                if (status == null) continue;
                // Chunks are picked by grade id, and the marks change the status objects the
                // service returned.
                foreach (var chunkStatus in status.ChunkStatuses.Where(c => pair.Value.Contains(c.Chunk.GradeId)))
                {
                    status.SetChunkAction(chunkStatus, IChunkStatus.ChunkAction.Remove);
                }
                statuses.Add(status);
            }

            // Total bytes over all programmes; zero means nothing installed is left to delete, so
            // the request finishes without asking.
            var size = statuses.Sum(s => s.GetTotalSizeBytesToBeRemoved());
            if (size == 0)
            {
                completionSource.TrySetResult(new RemoveContentResult(RemoveContentResult.ResultState.RemovalFinished));
            }
            else
            {
                // Bytes become whole megabytes by integer division, so 3,000,000 bytes show as 2
                // MB.
                confirmationPanel.Show(size / 1048576, canCancel);
            }
            // Returns at once; the result is awaited through WaitForCompletion.
            return UniTask.CompletedTask;
        }

        public UniTask<RemoveContentResult> WaitForCompletion()
        {
            // Before any request has been made, a Failed result is returned.
            return completionSource?.Task ?? UniTask.FromResult(new RemoveContentResult(RemoveContentResult.ResultState.Failed));
        }

        public UniTask Close()
        {
            confirmationPanel.Hide();
            progressPanel.Hide();
            return UniTask.CompletedTask;
        }

        private async UniTaskVoid StartRemoval()
        {
            confirmationPanel.Hide();
            progressPanel.Show();
            var state = RemoveContentResult.ResultState.Failed;
            try
            {
                // Programmes are applied one after another, and their progress reports all go to
                // the same bar.
                foreach (var status in statuses)
                {
                    await remoteContentService.ApplyContentStatus(status, progress => progressPanel.SetProgress(progress.TotalProgress01));
                }
                state = RemoveContentResult.ResultState.RemovalFinished;
            }
            catch (System.Exception e)
            {
                // Any failure is logged and reported as Failed, and the programmes are listed in
                // the result all the same.
                Debug.LogException(e);
            }
            completionSource?.TrySetResult(new RemoveContentResult(state, statuses.Select(s => s.Programme).ToList()));
        }
    }
}
