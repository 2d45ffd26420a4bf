/*
 * Wraps PlayerPrefs reads and writes for both enum keys and plain string keys. The enum overloads
 * use the member's name as the key and forward to the string versions.
 */
using UnityEngine;

namespace MelvoRio.CantWaitToLearn.Utils
{
    /// <summary>
    /// Typed access to PlayerPrefs; a bool is stored as the int 1 or 0. Every write is saved at
    /// once.
    /// </summary>
    public static class PlayerPrefsUtils
    {
        public static bool GetBool(PlayerPrefBools key, bool defaultValue = false)
        {
            var name = key.ToString();
            // HasKey makes a missing key give the default; any stored non-zero int, not only 1,
            // reads as true.
            return PlayerPrefs.HasKey(name) ? PlayerPrefs.GetInt(name) != 0 : defaultValue;
        }

        public static void SetBool(PlayerPrefBools key, bool value)
        {
            PlayerPrefs.SetInt(key.ToString(), value ? 1 : 0);
            // Save writes to disk on every call, so a burst of writes saves each time.
            PlayerPrefs.Save();
        }

        public static string GetString(PlayerPrefStrings key, string defaultValue = null)
        {
            return GetString(key.ToString(), defaultValue);
        }

        public static string GetString(string key, string defaultValue = null)
        {
            return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : defaultValue;
        }

        public static void SetString(PlayerPrefStrings key, string value)
        {
            SetString(key.ToString(), value);
        }

        public static void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
            PlayerPrefs.Save();
        }
    }
}
