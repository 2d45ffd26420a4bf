using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace MelvoRio.CantWaitToLearn.Localization
{
    /// <summary>
    /// Holds the game's texts and hands them to Polyglot. Localization files are CSV: a header
    /// row, then one row per text with the key in the first column and the text in the app
    /// language's column ("uk"; the second column when no header names it). Each load merges its
    /// texts over the ones loaded before.
    /// </summary>
    public class LocalizationProvider
    {
        public const string Language = "uk";

        private static string PersistedAppLocalizationPath =>
            Path.Combine(Application.persistentDataPath, "localization", "app-localization.csv");

        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        public void LoadPersistedAppLocalization()
        {
            if (File.Exists(PersistedAppLocalizationPath))
            {
                LoadLocalization(File.ReadAllText(PersistedAppLocalizationPath));
            }
        }

        public void PersistAppLocalization(string localizationContent)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(PersistedAppLocalizationPath));
            File.WriteAllText(PersistedAppLocalizationPath, localizationContent);
        }

        public void LoadLocalization(string localizationContent)
        {
            var rows = ParseCsv(localizationContent ?? "");
            if (rows.Count == 0) return;
            var column = Math.Max(1, rows[0].FindIndex(h => string.Equals(h.Trim(), Language, StringComparison.OrdinalIgnoreCase)));
            for (var i = 1; i < rows.Count; i++)
            {
                var row = rows[i];
                if (row.Count <= column || string.IsNullOrWhiteSpace(row[0])) continue;
                texts[row[0].Trim()] = row[column];
            }
            Polyglot.Localization.SetStrings(texts);
        }

        public string GetText(string key)
        {
            return Polyglot.Localization.Get(key);
        }

        public string GetTextFormat(string key, params object[] arguments)
        {
            return Polyglot.Localization.GetFormat(key, arguments);
        }

        /// <summary>
        /// Rows of fields; quoted fields may hold commas, line breaks and doubled quotes.
        /// </summary>
        private static List<List<string>> ParseCsv(string content)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            var quoted = false;
            for (var i = 0; i < content.Length; i++)
            {
                var c = content[i];
                if (quoted)
                {
                    if (c != '"') field.Append(c);
                    else if (i + 1 < content.Length && content[i + 1] == '"') field.Append(content[++i]);
                    else quoted = false;
                }
                else if (c == '"') quoted = true;
                else if (c == ',') { row.Add(field.ToString()); field.Clear(); }
                else if (c == '\n' || c == '\r')
                {
                    if (c == '\r' && i + 1 < content.Length && content[i + 1] == '\n') i++;
                    row.Add(field.ToString()); field.Clear();
                    rows.Add(row); row = new List<string>();
                }
                else field.Append(c);
            }
            if (field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString());
                rows.Add(row);
            }
            return rows;
        }
    }
}
