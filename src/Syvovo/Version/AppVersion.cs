using UnityEngine;

namespace Syvovo.Version
{
    /// <summary>
    /// The app's version, read from the Resources asset "AppVersion". The plain string is a
    /// semantic version; the build number is added as build metadata when asked for.
    /// </summary>
    public class AppVersion : ScriptableObject
    {
        public const string ResourcePath = "AppVersion";

        [SerializeField] private string version = "1.0.0";
        [SerializeField] private string buildNumber = "0";

        public static AppVersion Load()
        {
            return Resources.Load<AppVersion>(ResourcePath) ?? CreateInstance<AppVersion>();
        }

        public string GetVersionString(bool includeBuildNumber)
        {
            return includeBuildNumber && !string.IsNullOrEmpty(buildNumber) ? $"{version}+{buildNumber}" : version;
        }
    }
}
