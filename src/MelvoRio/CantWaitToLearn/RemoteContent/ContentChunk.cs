/*
 * Groups package ids under one grade; PackageIds starts as an empty list, so it is not null by
 * default.
 */
using System.Collections.Generic;

namespace MelvoRio.CantWaitToLearn.RemoteContent
{
    /// <summary>The packages of one grade.</summary>
    public class ContentChunk
    {
        public string Id { get; set; }
        public string GradeId { get; set; }
        public List<string> PackageIds { get; set; } = new List<string>();
    }
}
