// Stand-in for Polyglot's Localization: the current language's string table, filled by the game
// (its LocalizationProvider calls SetStrings), read by key.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Polyglot
{
    public static class Localization
    {
        private static Dictionary<string, string> table = new Dictionary<string, string>();
        private static readonly HashSet<string> warned = new HashSet<string>();

        static Localization()
        {
            EngineLoop.ResetHooks += () => { table = new Dictionary<string, string>(); Localized = null; warned.Clear(); };
        }

        // Raised after the table changes, so localized components rewrite their texts.
        public static event Action Localized;

        // Replaces the table with the given key -> text pairs.
        public static void SetStrings(IDictionary<string, string> strings)
        {
            table = strings == null ? new Dictionary<string, string>() : new Dictionary<string, string>(strings);
            Localized?.Invoke();
        }

        // The text for the key; a missing key gives the key itself (and a warning).
        public static string Get(string key)
        {
            if (string.IsNullOrEmpty(key)) return "";
            if (table.TryGetValue(key, out var text)) return text;
            if (warned.Add(key)) Debug.LogWarning($"Polyglot: no localization for key '{key}'");
            return key;
        }

        public static string GetFormat(string key, params object[] arguments)
        {
            var text = Get(key);
            if (arguments == null || arguments.Length == 0) return text;
            try { return string.Format(text, arguments); }
            catch (FormatException) { return text; }
        }
    }
}
