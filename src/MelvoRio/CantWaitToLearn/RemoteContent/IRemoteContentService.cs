/*
 * Remote content per programme: checks for critical updates and whether grades and common packages
 * are present, refreshes and applies content status, loads content, downloads demo packages and
 * returns asset manifests. The nested IContentProgress reports an apply in progress as fractions,
 * byte counts and the current step.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace MelvoRio.CantWaitToLearn.RemoteContent
{
    public interface IRemoteContentService
    {
        /// <summary>
        /// Progress snapshot passed to the onProgress callback of ApplyContentStatus, with separate
        /// values for the download, extraction and removal phases.
        /// </summary>
        public interface IContentProgress
        {
            public enum ProgressStep
            {
                Initial,
                Download,
                Extraction,
                Removal,
                Finish,
            }
            float TotalProgress01 { get; }
            float DownloadProgress01 { get; }
            float ExtractionProgress01 { get; }
            float RemovalProgress01 { get; }
            long RemovedSizeBytes { get; }
            long DownloadedSizeBytes { get; }
            long TotalDownloadSizeBytes { get; }
            long TotalRemovalSizeBytes { get; }
            ProgressStep Step { get; }
        }

        bool HasProgrammeCriticalUpdate(Programme.Model.Programme programme);
        bool IsGradeLocallyAvailable(Programme.Model.Programme programme, string gradeId);
        bool GradeNeedsDownload(Programme.Model.Programme programme, string gradeId);
        bool CommonPackagesNeedDownload(Programme.Model.Programme programme);
        IProgrammeRemoteContentStatus GetProgrammeContentStatus(Programme.Model.Programme programme);
        Task RefreshRemoteContentStatus(IEnumerable<Programme.Model.Programme> programmes);
        Task RefreshRemoteContentStatus(Programme.Model.Programme programme);
        /// <summary>
        /// Takes a status such as the one GetProgrammeContentStatus returns. With no token passed,
        /// cancellationToken is CancellationToken.None, so that call can't be cancelled.
        /// </summary>
        Task ApplyContentStatus(IProgrammeRemoteContentStatus status,
            System.Action<IContentProgress> onProgress,
            CancellationToken cancellationToken = default);

        void LoadProgrammeContent(Programme.Model.Programme programme);

        Task DownloadDemoPackagesForProgramme(Programme.Model.Programme programme);
        /// <summary>
        /// Settable state kept on the service itself, not passed to each call.
        /// </summary>
        Programme.Model.Programme CurrentProgramme { get; set; }
        /// <summary>
        /// isLocal must always be given; forceLoadFromPersistency defaults to false.
        /// </summary>
        RemoteAssetsManifest GetAssetsManifestForProgramme(Programme.Model.Programme programme, bool isLocal, bool forceLoadFromPersistency = false);
    }
}
