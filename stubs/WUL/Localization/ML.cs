// Stand-in for WUL's ML (WUL skin UI library's language texts). Its own plain file format: a
// text file whose first line is the language id, then one key=value line per text. It reads no
// other format; with no file of that id every text is the caller's default.
using System;
using System.Collections.Generic;
using System.IO;

namespace WUL.Localization
{
    public static class ML
    {
        private static string[] files = new string[0];
        private static Dictionary<string, string> texts = new Dictionary<string, string>();

        /// <summary>Finds the language files matching the pattern in the current folder (the exe's).</summary>
        public static void LoadDefaultLanguages(string pattern)
        {
            files = Directory.GetFiles(Directory.GetCurrentDirectory(), pattern);
        }

        /// <summary>Loads the texts of the found file whose first line is the id.</summary>
        public static void LoadLangResById(string id)
        {
            texts = new Dictionary<string, string>();
            foreach (string file in files)
            {
                string[] lines = File.ReadAllLines(file);
                if (lines.Length == 0 || !string.Equals(lines[0].Trim(), id, StringComparison.OrdinalIgnoreCase))
                    continue;
                for (int i = 1; i < lines.Length; i++)
                {
                    int eq = lines[i].IndexOf('=');
                    if (eq > 0)
                        texts[lines[i].Substring(0, eq).Trim()] = lines[i].Substring(eq + 1);
                }
                return;
            }
        }

        public static string GetText(string key, string text)
        {
            string loaded;
            return texts.TryGetValue(key, out loaded) ? loaded : text;
        }
    }
}
