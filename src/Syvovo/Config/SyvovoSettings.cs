using UnityEngine;

namespace Syvovo.Config
{
    /// <summary>
    /// The Syvovo library's settings, read from the Resources asset "SyvovoSettings":
    /// localSettingsRoot is the folder, relative to Application.dataPath, that settings asset
    /// paths are resolved against.
    /// </summary>
    public class SyvovoSettings : ScriptableObject
    {
        public const string ResourcePath = "SyvovoSettings";

        [SerializeField] private string localSettingsRoot = "";

        public string LocalSettingsRoot => localSettingsRoot;
    }
}
