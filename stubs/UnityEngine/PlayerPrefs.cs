// Stand-in for the Unity engine's PlayerPrefs: saved key/value settings, kept in a file in persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string FILE_NAME = "playerprefs.json";

        // key -> [kind ("int" or "string"), value]
        static Dictionary<string, string[]> values;
        static string loadedFrom;
        static readonly object sync = new object();

        public static bool HasKey(string key) { lock (sync) return Values.ContainsKey(key); }
        public static int GetInt(string key, int defaultValue = 0) { return int.TryParse(Get(key, "int"), out int v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Get(key, "string") ?? defaultValue; }
        public static void SetInt(string key, int value) { Set(key, "int", value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "string", value); }

        public static void DeleteKey(string key)
        {
            lock (sync)
            {
                Values.Remove(key);
                Write();
            }
        }

        public static void DeleteAll()
        {
            lock (sync)
            {
                Values.Clear();
                Write();
            }
        }

        internal static void ClearCache()
        {
            lock (sync)
                values = null;
        }

        static string Get(string key, string kind)
        {
            lock (sync)
                return Values.TryGetValue(key, out string[] entry) && entry[0] == kind ? entry[1] : null;
        }

        /// <summary>
        /// Every change is written to the file at once in this stub, unlike Unity, which writes to
        /// disk on Save or on quit.
        /// </summary>
        static void Set(string key, string kind, string value)
        {
            lock (sync)
            {
                Values[key] = new[] { kind, value };
                Write();
            }
        }

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, FILE_NAME); } }

        static Dictionary<string, string[]> Values
        {
            get
            {
                string path = FilePath;
                if (values == null || loadedFrom != path)
                {
                    values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(path)) : new Dictionary<string, string[]>();
                    loadedFrom = path;
                }
                return values;
            }
        }

        static void Write()
        {
            string temp = FilePath + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(values));
            File.Move(temp, FilePath, true);
        }
    }
}
