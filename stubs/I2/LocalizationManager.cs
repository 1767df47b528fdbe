// Stand-in for I2 Localization's LocalizationManager: the game's terms come from every
// "Localization*.csv" file in the Data folder next to the program (header "Key,<Language>,...",
// then one row per term; a text holding commas or quotes is quoted, with "" for a quote).
// Changing CurrentLanguage re-applies every live Localize component.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace I2.Loc
{
    /// <summary>
    /// Terms are read on the first call to GetAllLanguages or GetTermTranslation, and only once,
    /// since the loaded flag is set before any file is read. Files load in ordinal name order, so a
    /// later file overwrites an earlier one's text for the same term and language. Languages are
    /// collected from each header in order of first appearance. Rows are split by a small
    /// quote-aware parser, and an empty text counts as missing.
    /// </summary>
    public static class LocalizationManager
    {
        static readonly List<string> languages = new List<string>();
        // term -> (language -> text)
        static readonly Dictionary<string, Dictionary<string, string>> terms = new Dictionary<string, Dictionary<string, string>>();
        static readonly Dictionary<string, string> codes = new Dictionary<string, string>
        {
            { "English", "en" },
            { "French", "fr" }
        };
        static bool loaded;
        static string currentLanguage = "English";

        public static string CurrentLanguage
        {
            get { return currentLanguage; }
            set
            {
                currentLanguage = value;
                Localize.ApplyAll();
            }
        }

        public static List<string> GetAllLanguages()
        {
            Load();
            return new List<string>(languages);
        }

        /// <summary>"en" for English, "fr" for French; empty for a language without a code.</summary>
        public static string GetLanguageCode(string language)
        {
            return language != null && codes.TryGetValue(language, out var code) ? code : string.Empty;
        }

        /// <summary>The term's text in CurrentLanguage, or null when the term or its text is missing.</summary>
        public static string GetTermTranslation(string term)
        {
            Load();
            if (term != null && terms.TryGetValue(term, out var texts)
                && texts.TryGetValue(currentLanguage, out var text) && text.Length > 0)
                return text;
            return null;
        }

        static void Load()
        {
            if (loaded)
                return;
            loaded = true;
            string folder = Path.Combine(AppContext.BaseDirectory, "Data");
            if (!Directory.Exists(folder))
                return;
            var files = Directory.GetFiles(folder, "Localization*.csv");
            Array.Sort(files, StringComparer.Ordinal);
            foreach (var file in files)
                LoadFile(file);
        }

        static void LoadFile(string path)
        {
            string[] lines = File.ReadAllLines(path);
            if (lines.Length == 0)
                return;
            List<string> header = SplitRow(lines[0]);
            for (int c = 1; c < header.Count; c++)
            {
                if (!languages.Contains(header[c]))
                    languages.Add(header[c]);
            }
            for (int i = 1; i < lines.Length; i++)
            {
                if (lines[i].Trim().Length == 0)
                    continue;
                List<string> cells = SplitRow(lines[i]);
                if (!terms.TryGetValue(cells[0], out var texts))
                    terms[cells[0]] = texts = new Dictionary<string, string>();
                for (int c = 1; c < header.Count && c < cells.Count; c++)
                    texts[header[c]] = cells[c];
            }
        }

        static List<string> SplitRow(string line)
        {
            var cells = new List<string>();
            var cell = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char ch = line[i];
                if (quoted)
                {
                    if (ch == '"' && i + 1 < line.Length && line[i + 1] == '"')
                    {
                        cell.Append('"');
                        i++;
                    }
                    else if (ch == '"')
                        quoted = false;
                    else
                        cell.Append(ch);
                }
                else if (ch == '"')
                    quoted = true;
                else if (ch == ',')
                {
                    cells.Add(cell.ToString());
                    cell.Clear();
                }
                else
                    cell.Append(ch);
            }
            cells.Add(cell.ToString());
            return cells;
        }
    }
}
