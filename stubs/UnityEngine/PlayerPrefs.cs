// Stands in for UnityEngine.PlayerPrefs: a typed key-value store that Save() writes to the text file at FilePath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> store = new Dictionary<string, object>();
        static string path;
        static readonly CultureInfo inv = CultureInfo.InvariantCulture;

        // Setting the path loads that file (one "kind<tab>key<tab>value" line a key) if present.
        public static string FilePath
        {
            get { return path; }
            set
            {
                path = value;
                store.Clear();
                if (path == null || !File.Exists(path)) return;
                foreach (var line in File.ReadAllLines(path))
                {
                    var p = line.Split('\t');
                    if (p.Length < 3) continue;
                    string v = string.Join("\t", p.Skip(2)).Replace("\\n", "\n");
                    store[p[1]] = p[0] == "i" ? int.Parse(v, inv) : p[0] == "f" ? float.Parse(v, inv) : (object)v;
                }
            }
        }

        public static void Save()
        {
            // With no FilePath set, Save writes nothing and values last only in memory, whereas
            // Unity's PlayerPrefs.Save always writes them to disk.
            if (path == null) return;
            File.WriteAllLines(path, store.Select(e => (e.Value is int ? "i" : e.Value is float ? "f" : "s") + "\t" + e.Key + "\t"
                + string.Format(inv, "{0}", e.Value).Replace("\n", "\\n")));
        }

        static T Get<T>(string key, T def) { return store.TryGetValue(key, out var v) && v is T t ? t : def; }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { store[key] = value; }
        public static void SetString(string key, string value) { store[key] = value; }
        public static bool HasKey(string key) { return store.ContainsKey(key); }
        public static void DeleteAll() { store.Clear(); }

        internal static void Reset() { store.Clear(); path = null; }
    }
}
