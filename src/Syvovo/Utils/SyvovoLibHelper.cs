using System.IO;
using Syvovo.Config;
using UnityEngine;

namespace Syvovo.Utils
{
    public static class SyvovoLibHelper
    {
        private static SyvovoSettings settings;

        /// <summary>
        /// Loads the library settings once; later calls keep the loaded instance.
        /// </summary>
        public static void EnsureSettingsInitialized()
        {
            if (settings == null)
            {
                settings = Resources.Load<SyvovoSettings>(SyvovoSettings.ResourcePath) ?? ScriptableObject.CreateInstance<SyvovoSettings>();
            }
        }

        /// <summary>
        /// The full path of a settings file given relative to the settings root, or null when no
        /// such file exists.
        /// </summary>
        public static string ResolveLocalSettingsPath(string relativePath)
        {
            EnsureSettingsInitialized();
            var fullPath = Path.GetFullPath(Path.Combine(Application.dataPath, settings.LocalSettingsRoot, relativePath));
            return File.Exists(fullPath) ? fullPath : null;
        }
    }
}
