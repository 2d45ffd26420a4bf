using System.Collections.Generic;

namespace MelvoRio.CantWaitToLearn.RemoteContent
{
    /// <summary>The files extracted from a package archive ("&lt;packageId&gt;.meta").</summary>
    public class PackageArchiveMeta
    {
        public string PackageId { get; set; }
        public List<string> Files { get; set; } = new List<string>();
    }
}
