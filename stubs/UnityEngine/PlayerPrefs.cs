// Stand-in for Unity's UnityEngine (PlayerPrefs): typed key/value store kept in a JSON file in Application.persistentDataPath, loaded lazily, written on every change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.json";
        static Dictionary<string, object> s_Values;
        static string s_LoadedFrom;

        /// <summary>
        /// The store is a JSON file under the persistent data folder; Unity uses the registry on
        /// Windows, a plist on macOS and a file under the user config folder on Linux.
        /// </summary>
        static string FilePath => Path.Combine(Application.PersistentDir(), FileName);

        // Loaded on first use, and again whenever the data folder (GAME_DATA_DIR) has changed.
        static Dictionary<string, object> Values
        {
            get
            {
                string path = FilePath;
                if (s_Values != null && s_LoadedFrom == path) return s_Values;
                s_Values = new Dictionary<string, object>();
                s_LoadedFrom = path;
                try
                {
                    if (File.Exists(path) && JsonNode.Parse(File.ReadAllText(path)) is JsonObject root)
                        foreach (var kv in root)
                        {
                            if (!(kv.Value is JsonObject e)) continue;
                            if (e["int"] != null) s_Values[kv.Key] = e["int"].GetValue<int>();
                            else if (e["float"] != null) s_Values[kv.Key] = float.Parse(e["float"].GetValue<string>(), CultureInfo.InvariantCulture);
                            else if (e["string"] != null) s_Values[kv.Key] = e["string"].GetValue<string>();
                        }
                }
                catch (Exception e) { Debug.LogWarning($"PlayerPrefs: could not read {path}: {e.Message}"); }
                return s_Values;
            }
        }

        /// <summary>
        /// Each change is written to disk at once, whereas Unity keeps changes in memory until Save
        /// is called or the application quits.
        /// </summary>
        static void Set(string key, object value) { Values[key] = value; Save(); }
        static T Get<T>(string key, T defaultValue) => Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key) => Get(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public static string GetString(string key) => Get(key, "");
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }

        public static void Save()
        {
            var root = new JsonObject();
            foreach (var kv in Values)
                root[kv.Key] = kv.Value switch
                {
                    int i => new JsonObject { ["int"] = i },
                    float f => new JsonObject { ["float"] = f.ToString("R", CultureInfo.InvariantCulture) },
                    _ => new JsonObject { ["string"] = (string)kv.Value }
                };
            string path = FilePath, tmp = path + ".tmp";
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(tmp, root.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
            File.Move(tmp, path, true);
        }

        // Drops the in-memory copy; the next use reads the file again.
        internal static void Reset() { s_Values = null; s_LoadedFrom = null; }
    }
}
