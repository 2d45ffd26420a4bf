/*
 * Contract for one programme's content status: read the availability and update flags, mark chunks
 * with SetChunkAction, then read the packages to download or remove and their total sizes, which
 * follow from those marks.
 */
using System;
using System.Collections.Generic;

namespace MelvoRio.CantWaitToLearn.RemoteContent
{
    /// <summary>
    /// What is on the device against the host for one programme, and the plan (chunk actions) to
    /// apply with IRemoteContentService.ApplyContentStatus.
    /// </summary>
    public interface IProgrammeRemoteContentStatus
    {
        /// <summary>
        /// Download plan for one package: for a loose-file package only the files to fetch are
        /// listed and their sizes summed, while an archive package uses the whole archive size.
        /// </summary>
        public class PackageDownloadInfo
        {
            public PackageArchiveManifest PackageToDownload { get; set; }
            public List<FileInPackage> IndividualFilesToDownload { get; set; } = new List<FileInPackage>();
            public bool IsIndividualDownload { get; set; }
            public long DownloadSizeBytes { get; set; }
        }

        public class PackageRemoveInfo
        {
            public PackageArchiveManifest PackageArchiveManifest { get; set; }
            public long RemoveSizeBytes { get; set; }
        }

        MelvoRio.CantWaitToLearn.Programme.Model.Programme Programme { get; }
        List<IChunkStatus> ChunkStatuses { get; }
        bool IsRemoteAvailable { get; }
        bool HasUpdate { get; }
        bool HasCriticalUpdate { get; }
        bool DemoPackagesAreLocallyAvailable { get; }
        bool DemoPackagesHaveUpdates { get; }

        bool ArePackagesLocallyAvailable(IEnumerable<string> packageIds);
        bool ArePackagesLocallyAvailableAndUpToDate(IEnumerable<PackageArchiveManifest> packages);
        /// <summary>
        /// The optional filter decides, per package, whether a Download chunk fetches it; when it
        /// is omitted, the implementation's default rule applies.
        /// </summary>
        void SetChunkAction(IChunkStatus chunkStatus, IChunkStatus.ChunkAction action, Func<PackageArchiveManifest, bool> shouldDownloadPackage = null);
        void ResetAllChunkActions();
        List<PackageDownloadInfo> GetPackagesToDownload();
        List<PackageRemoveInfo> GetPackagesToRemove();
        long GetTotalDownloadSizeBytes();
        long GetTotalSizeBytesToBeRemoved();
    }
}
