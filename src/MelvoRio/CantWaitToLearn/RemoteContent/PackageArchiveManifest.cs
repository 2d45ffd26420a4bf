using System.Collections.Generic;

namespace MelvoRio.CantWaitToLearn.RemoteContent
{
    /// <summary>
    /// One package: a zip archive at Url, or, when Assets is not empty, loose files downloaded
    /// one by one. A streamable package may be left on the host when streaming is preferred.
    /// </summary>
    public class PackageArchiveManifest
    {
        public string Id { get; set; }
        public string Version { get; set; }
        public string Url { get; set; }
        public long ArchiveSizeBytes { get; set; }
        public bool IsStreamable { get; set; }
        public bool IsCritical { get; set; }
        public List<FileInPackage> Assets { get; set; } = new List<FileInPackage>();

        public override bool Equals(object obj) => obj is PackageArchiveManifest other && other.Id == Id && other.Version == Version;
        public override int GetHashCode() => (Id ?? "").GetHashCode() ^ (Version ?? "").GetHashCode();
    }
}
