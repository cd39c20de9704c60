// Stand-in for the Unity engine API (not the engine itself): PlayerPrefs (plain text file), Application, QualitySettings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;

        static string FilePath { get { return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "PlayerPrefs.txt"; } }

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (prefs != null) return prefs;
                prefs = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return prefs;
                foreach (string line in File.ReadAllLines(FilePath))
                {
                    string[] parts = line.Split('\t');
                    if (parts.Length != 3) continue;
                    string key = Unescape(parts[1]), value = Unescape(parts[2]);
                    if (parts[0] == "int") prefs[key] = int.Parse(value);
                    else prefs[key] = value;
                }
                return prefs;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object value;
            return Prefs.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            object value;
            return Prefs.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
        }

        public static void SetInt(string key, int value) { Prefs[key] = value; }
        public static void SetString(string key, string value) { Prefs[key] = value ?? ""; }
        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }

        internal static IEnumerable<KeyValuePair<string, string>> Entries()
        {
            foreach (KeyValuePair<string, object> pair in Prefs) yield return new KeyValuePair<string, string>(pair.Key, pair.Value.ToString());
        }

        public static void Save()
        {
            if (prefs == null) return;
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> pair in prefs)
                sb.Append(pair.Value is int ? "int" : "string").Append('\t').Append(Escape(pair.Key)).Append('\t')
                  .Append(Escape(pair.Value.ToString())).Append('\n');
            File.WriteAllText(FilePath, sb.ToString());
        }

        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

        static string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }
    }

    public static class Application
    {
        static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGNgYGAAAAAEAAH2FzhVAAAAAElFTkSuQmCC");

        public static void Quit() { Engine.Quit(); }

        /// <summary>
        /// This only prints the URL to the console; Unity hands it to the system to open, for
        /// example in a browser.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

        /// <summary>
        /// Writes the same fixed bytes from BlankPng on every call, rather than an image of the
        /// screen as Unity does.
        /// </summary>
        public static void CaptureScreenshot(string filename) { File.WriteAllBytes(filename, BlankPng); }
    }

    public static class QualitySettings
    {
        static int level = 3, vSync = 1;

        public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }

        public static int vSyncCount { get { return vSync; } set { vSync = Mathf.Clamp(value, 0, 4); } }

        public static int GetQualityLevel() { return level; }

        /// <summary>
        /// applyExpensiveChanges is ignored here. vSyncCount is forced to 0 for levels 0 and 1, and
        /// to 1 for higher levels; in Unity, each quality level carries its own configured vSync
        /// setting.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            level = Mathf.Clamp(index, 0, names.Length - 1);
            vSync = level < 2 ? 0 : 1;
        }
    }
}
