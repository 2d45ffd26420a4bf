/*
 * Maps library names to root folders, and every read goes through GetFullPath. An unregistered
 * library gives a null path. LoadJson then returns default and the file listings return an empty
 * array, so missing content reads as absent instead of throwing.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace MelvoRio.CantWaitToLearn.Content
{
    /// <summary>
    /// Reads the downloaded content on disk. A library is a named folder (e.g. "content",
    /// "localization") registered with SetContentLibraryPath; paths are relative to it.
    /// </summary>
    public class PersistentContentService
    {
        public static string CachePath => Path.Combine(Application.persistentDataPath, "content-cache");

        private readonly Dictionary<string, string> libraryPaths = new Dictionary<string, string>();

        public void SetContentLibraryPath(string libraryName, string path)
        {
            // Registering a library name again replaces its root.
            libraryPaths[libraryName] = path;
        }

        /// <summary>Null when the library is not registered.</summary>
        public string GetFullPath(string libraryName, string relativePath)
        {
            // A null relative path resolves to the library root itself.
            return libraryPaths.TryGetValue(libraryName, out var root) ? Path.Combine(root, relativePath ?? "") : null;
        }

        /// <summary>Default when the file does not exist.</summary>
        public T LoadJson<T>(string fullPath)
        {
            if (string.IsNullOrEmpty(fullPath) || !File.Exists(fullPath)) return default;
            // Missing files return default, but a file that exists and holds invalid JSON makes
            // Newtonsoft throw.
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(fullPath));
        }

        public T LoadJson<T>(string libraryName, string relativePath)
        {
            return LoadJson<T>(GetFullPath(libraryName, relativePath));
        }

        public string[] GetAllFileFullPaths(string libraryName, string relativeDirectory, string searchPattern)
        {
            var directory = GetFullPath(libraryName, relativeDirectory);
            if (directory == null || !Directory.Exists(directory)) return new string[0];
            // Subfolders are searched too, and the paths are sorted so the order does not depend
            // on what the file system returns.
            return Directory.GetFiles(directory, searchPattern, SearchOption.AllDirectories).OrderBy(f => f).ToArray();
        }

        public string[] GetAllFileNamesWithoutExtension(string libraryName, string relativeDirectory, string searchPattern)
        {
            // Folder parts are dropped, so equal file names in different subfolders appear more
            // than once.
            return GetAllFileFullPaths(libraryName, relativeDirectory, searchPattern).Select(Path.GetFileNameWithoutExtension).ToArray();
        }
    }
}
