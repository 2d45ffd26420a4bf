/*
 * Saves enum values to PlayerPrefs as ints and reads them back, building each key from an optional
 * Prefix.
 */
using UnityEngine;

namespace ALVERIX
{
    public class SaveManager
    {
        public string Prefix;

        public void SetEnum<T>(string key, T value) where T : struct, System.Enum
        {
            PlayerPrefs.SetInt(GetPrefixKey(key), (int)(object)value);
        }

        public T GetEnum<T>(string key) where T : struct, System.Enum
        {
            if (PlayerPrefs.HasKey(GetPrefixKey(key)))
            {
                return (T)(object)PlayerPrefs.GetInt(GetPrefixKey(key));
            }
            // A key that was never written gives default(T), whose numeric value is zero.
            return default(T);
        }

        /// <summary>
        /// Prefix "p1" with key "Mode" gives "p1_Mode"; a null or empty Prefix uses the key
        /// unchanged.
        /// </summary>
        private string GetPrefixKey(string key)
        {
            if (!string.IsNullOrEmpty(Prefix))
            {
                return Prefix + "_" + key;
            }

            return key;
        }
    }
}
