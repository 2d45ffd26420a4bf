using System.Collections.Generic;
using System.Linq;

namespace MelvoRio.CantWaitToLearn.RemoteContent
{
    /// <summary>
    /// A programme's content manifest ("assets.manifest" on the content host): its packages, the
    /// packages every grade needs, the demo packages and one chunk per grade.
    /// </summary>
    public class RemoteAssetsManifest
    {
        public List<PackageArchiveManifest> Packages { get; set; } = new List<PackageArchiveManifest>();
        public List<string> CommonPackageIds { get; set; } = new List<string>();
        public List<string> DemoPackageIds { get; set; } = new List<string>();
        public List<ContentChunk> Chunks { get; set; } = new List<ContentChunk>();

        public IEnumerable<PackageArchiveManifest> DemoPackages => Packages.Where(p => DemoPackageIds.Contains(p.Id)).ToList();

        public PackageArchiveManifest GetPackageById(string packageId) => Packages.FirstOrDefault(p => p.Id == packageId);
    }
}
