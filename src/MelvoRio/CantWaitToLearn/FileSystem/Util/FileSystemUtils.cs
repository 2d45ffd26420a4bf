using System.IO;

namespace MelvoRio.CantWaitToLearn.FileSystem.Util
{
    public static class FileSystemUtils
    {
        /// <summary>
        /// Creates the folder that will hold the file, with any missing parents.
        /// </summary>
        public static void EnsureDirectoryToFilePathExists(string filePath)
        {
            var directory = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }

        public static string GetFullPathFromCombinedPaths(params string[] paths)
        {
            return Path.GetFullPath(Path.Combine(paths));
        }
    }
}
