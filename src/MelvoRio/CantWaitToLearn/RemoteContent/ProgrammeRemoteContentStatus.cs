/*
 * Works out, for one programme, what content is installed compared with the remote manifest, and
 * which packages to fetch or delete. UpdateStatus rebuilds one ChunkStatus per remote chunk and
 * keeps earlier actions by chunk id. Callers then mark chunks with SetChunkAction and read
 * GetPackagesToDownload and GetPackagesToRemove, which rebuild their lists from those actions on
 * every call. The remote and local manifests and the streaming preference are shared state that
 * every query reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelvoRio.CantWaitToLearn.RemoteContent
{
    /// <summary>
    /// Per-chunk state; its setters are internal, so outside the assembly it changes only through
    /// SetChunkAction and UpdateStatus.
    /// </summary>
    public class ChunkStatus : IChunkStatus
    {
        public ContentChunk Chunk { get; internal set; }
        public bool IsLocallyAvailable { get; internal set; }
        public IChunkStatus.ChunkAction ActionToPerform { get; internal set; }
        /// <summary>
        /// Optional filter for this chunk's packages in GetPackagesToDownload; null means the
        /// default rule there applies.
        /// </summary>
        internal Func<PackageArchiveManifest, bool> ShouldDownloadPackage { get; set; }
    }

    /// <summary>
    /// Compares the local manifest (what was applied) with the remote one. A package is up to date
    /// when the local manifest lists it with the remote version (and, for loose files, each file's
    /// version). Chunk actions are kept across UpdateStatus for the chunks that still exist.
    /// </summary>
    public class ProgrammeRemoteContentStatus : IProgrammeRemoteContentStatus
    {
        public MelvoRio.CantWaitToLearn.Programme.Model.Programme Programme { get; }
        public List<IChunkStatus> ChunkStatuses { get; private set; } = new List<IChunkStatus>();
        public bool IsRemoteAvailable { get; private set; }
        /// <summary>
        /// Only packages that are present locally count, so a remote package that was never
        /// installed is not an update.
        /// </summary>
        public bool HasUpdate => OutdatedLocalPackages().Any();
        public bool HasCriticalUpdate => OutdatedLocalPackages().Any(p => p.IsCritical);
        public bool DemoPackagesAreLocallyAvailable => ArePackagesLocallyAvailable(remote.DemoPackageIds);
        /// <summary>
        /// True when any demo package found in the remote manifest is missing locally or out of
        /// date; demo ids absent from the remote package list are ignored.
        /// </summary>
        public bool DemoPackagesHaveUpdates => !ArePackagesLocallyAvailableAndUpToDate(remote.DemoPackages);

        private RemoteAssetsManifest remote;
        private RemoteAssetsManifest local;
        private bool preferStreaming;

        public ProgrammeRemoteContentStatus(MelvoRio.CantWaitToLearn.Programme.Model.Programme programme, RemoteAssetsManifest remoteAssetsManifest,
            RemoteAssetsManifest localAssetsManifest, bool isRemoteAvailable, bool preferStreaming)
        {
            Programme = programme;
            UpdateStatus(remoteAssetsManifest, localAssetsManifest, isRemoteAvailable, preferStreaming);
        }

        public void UpdateStatus(RemoteAssetsManifest remoteAssetsManifest, RemoteAssetsManifest localAssetsManifest, bool isRemoteAvailable, bool preferStreaming)
        {
            // Null manifests become empty ones, so every later query can read their lists without
            // null checks.
            remote = remoteAssetsManifest ?? new RemoteAssetsManifest();
            local = localAssetsManifest ?? new RemoteAssetsManifest();
            IsRemoteAvailable = isRemoteAvailable;
            this.preferStreaming = preferStreaming;
            // Snapshot of the old statuses; the cast assumes every entry is a ChunkStatus, as this
            // method creates them.
            var previous = ChunkStatuses.Cast<ChunkStatus>().ToList();
            ChunkStatuses = remote.Chunks.Select(chunk =>
            {
                // Actions and filters carry over by chunk id, and chunks gone from the remote
                // manifest are dropped along with their actions.
                var old = previous.FirstOrDefault(c => c.Chunk.Id == chunk.Id);
                // Ids missing from the remote manifest are skipped, and so are streamable packages
                // when streaming is preferred.
                var packages = chunk.PackageIds.Select(remote.GetPackageById).Where(p => p != null)
                    .Where(p => !preferStreaming || !p.IsStreamable).Select(p => p.Id);
                // A chunk counts as available when at least one of its ids has a local entry and
                // every kept package does; the first test stops a chunk whose packages are all
                // streamed from passing on an empty set. Example: with packages A (streamable) and
                // B and streaming preferred, a local B gives true whether or not A is local.
                return (IChunkStatus)new ChunkStatus
                {
                    Chunk = chunk,
                    IsLocallyAvailable = chunk.PackageIds.Any(id => LocalPackage(id) != null) && ArePackagesLocallyAvailable(packages),
                    ActionToPerform = old?.ActionToPerform ?? IChunkStatus.ChunkAction.None,
                    ShouldDownloadPackage = old?.ShouldDownloadPackage
                };
            }).ToList();
        }

        /// <summary>
        /// Versions are not compared here, and an empty id list returns true.
        /// </summary>
        public bool ArePackagesLocallyAvailable(IEnumerable<string> packageIds) => packageIds.All(id => LocalPackage(id) != null);

        public bool ArePackagesLocallyAvailableAndUpToDate(IEnumerable<PackageArchiveManifest> packages) =>
            packages.Where(p => p != null).All(p => IsUpToDate(p));

        public void SetChunkAction(IChunkStatus chunkStatus, IChunkStatus.ChunkAction action, Func<PackageArchiveManifest, bool> shouldDownloadPackage = null)
        {
            // Matched by chunk id, so a status object from before an UpdateStatus still finds its
            // current replacement; an unknown id is ignored.
            var status = (ChunkStatus)ChunkStatuses.FirstOrDefault(c => c.Chunk.Id == chunkStatus.Chunk.Id);
            if (status == null) return;
            status.ActionToPerform = action;
            // Leaving the filter out clears any filter set earlier.
            status.ShouldDownloadPackage = shouldDownloadPackage;
        }

        public void ResetAllChunkActions()
        {
            // This also clears every chunk's download filter.
            foreach (var chunkStatus in ChunkStatuses) SetChunkAction(chunkStatus, IChunkStatus.ChunkAction.None);
        }

        public List<IProgrammeRemoteContentStatus.PackageDownloadInfo> GetPackagesToDownload()
        {
            var chunks = ChunkStatuses.Cast<ChunkStatus>().Where(c => c.ActionToPerform == IChunkStatus.ChunkAction.Download).ToList();
            var infos = new List<IProgrammeRemoteContentStatus.PackageDownloadInfo>();
            // When no chunk is marked Download nothing is returned, even if common packages are
            // outdated.
            if (!chunks.Any()) return infos;
            // Common packages come first with no filter, then each Download chunk's packages with
            // that chunk's filter.
            var candidates = remote.CommonPackageIds.Select(id => (id, (Func<PackageArchiveManifest, bool>)null))
                .Concat(chunks.SelectMany(c => c.Chunk.PackageIds.Select(id => (id, c.ShouldDownloadPackage))));
            foreach (var (id, shouldDownload) in candidates)
            {
                var package = remote.GetPackageById(id);
                // The duplicate check looks only at packages already accepted, so an id rejected
                // under one filter is tested again if it appears under another chunk.
                if (package == null || infos.Any(i => i.PackageToDownload.Id == id) || IsUpToDate(package)) continue;
                // Default rule: download unless the package is streamable and streaming is
                // preferred.
                if (!(shouldDownload ?? (p => !p.IsStreamable || !preferStreaming))(package)) continue;
                var info = new IProgrammeRemoteContentStatus.PackageDownloadInfo { PackageToDownload = package, IsIndividualDownload = package.Assets.Any() };
                if (info.IsIndividualDownload)
                {
                    var localPackage = LocalPackage(id);
                    // Takes the files that are missing locally or at another version. Example:
                    // remote a v1 at 10 bytes and b v2 at 20 bytes, with local a v1 and b v1,
                    // gives only b, 20 bytes.
                    info.IndividualFilesToDownload = package.Assets
                        .Where(a => localPackage?.Assets.FirstOrDefault(l => l.PathInArchive == a.PathInArchive)?.Version != a.Version).ToList();
                    info.DownloadSizeBytes = info.IndividualFilesToDownload.Sum(a => a.FileSizeBytes);
                }
                else
                {
                    info.DownloadSizeBytes = package.ArchiveSizeBytes;
                }
                infos.Add(info);
            }
            return infos;
        }

        /// <summary>
        /// The local packages of chunks marked Remove that no kept chunk, common or demo set uses.
        /// </summary>
        public List<IProgrammeRemoteContentStatus.PackageRemoveInfo> GetPackagesToRemove()
        {
            var removing = ChunkStatuses.Where(c => c.ActionToPerform == IChunkStatus.ChunkAction.Remove).ToList();
            // Kept ids are the packages of chunks not being removed that are available or marked
            // Download, plus all common and demo packages. Example: G1 removing [P1, P2] while G2
            // is available with [P2] yields only P1.
            var kept = ChunkStatuses.Except(removing).Where(c => c.IsLocallyAvailable || c.ActionToPerform == IChunkStatus.ChunkAction.Download)
                .SelectMany(c => c.Chunk.PackageIds).Concat(remote.CommonPackageIds).Concat(remote.DemoPackageIds).ToList();
            // Ids resolve against the local manifest, so ids that are not installed drop out and
            // sizes come from what is installed: the file sizes summed, or the archive size when
            // the package has no files.
            return removing.SelectMany(c => c.Chunk.PackageIds).Distinct().Where(id => !kept.Contains(id))
                .Select(LocalPackage).Where(p => p != null)
                .Select(p => new IProgrammeRemoteContentStatus.PackageRemoveInfo
                {
                    PackageArchiveManifest = p,
                    RemoveSizeBytes = p.Assets.Any() ? p.Assets.Sum(a => a.FileSizeBytes) : p.ArchiveSizeBytes
                }).ToList();
        }

        /// <summary>
        /// Recomputed on every call from the current chunk actions.
        /// </summary>
        public long GetTotalDownloadSizeBytes() => GetPackagesToDownload().Sum(i => i.DownloadSizeBytes);

        public long GetTotalSizeBytesToBeRemoved() => GetPackagesToRemove().Sum(i => i.RemoveSizeBytes);

        /// <summary>
        /// A null local package list gives null, the same as an unknown id.
        /// </summary>
        private PackageArchiveManifest LocalPackage(string id) => local.Packages?.FirstOrDefault(p => p.Id == id);

        private bool IsUpToDate(PackageArchiveManifest remotePackage)
        {
            var localPackage = LocalPackage(remotePackage.Id);
            if (localPackage == null || localPackage.Version != remotePackage.Version) return false;
            // Extra local files are ignored; each remote file only has to exist locally with the
            // same path and version.
            return remotePackage.Assets.All(a => localPackage.Assets.Any(l => l.PathInArchive == a.PathInArchive && l.Version == a.Version));
        }

        private IEnumerable<PackageArchiveManifest> OutdatedLocalPackages() =>
            remote.Packages.Where(p => LocalPackage(p.Id) != null && !IsUpToDate(p));
    }
}
