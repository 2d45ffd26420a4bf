/*
 * One loose file of a package: its path in the archive, URL, version and size.
 */
namespace MelvoRio.CantWaitToLearn.RemoteContent
{
    public class FileInPackage
    {
        public string PathInArchive { get; set; }
        public string Url { get; set; }
        public string Version { get; set; }
        public long FileSizeBytes { get; set; }
    }
}
