// Stands in for Unity's Application data folder, PlayerPrefs (a JSON file in that folder),
// Resources (text files beside the program) and JsonUtility (System.Text.Json on public fields).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Application
    {
        // GAME_DATA_DIR when set, else <LocalApplicationData>/cube-dungeon; created if missing.
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "cube-dungeon");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
    }

    public static class PlayerPrefs
    {
        static string loadedFrom;
        static Dictionary<string, JsonElement> prefs;

        static Dictionary<string, JsonElement> Prefs
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "playerprefs.json");
                if (file != loadedFrom)
                {
                    loadedFrom = file;
                    prefs = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file)) : new Dictionary<string, JsonElement>();
                }
                return prefs;
            }
        }

        static void Set(string key, object value)
        {
            Prefs[key] = JsonSerializer.SerializeToElement(value);
            // Each set rewrites the whole file at once, unlike Unity, which keeps changes in
            // memory until PlayerPrefs.Save or quit.
            File.WriteAllText(loadedFrom, JsonSerializer.Serialize(prefs));
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Prefs.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetInt32() : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value); }

        public static string GetString(string key, string defaultValue = "")
        {
            return Prefs.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }

        public static void SetString(string key, string value) { Set(key, value); }
    }

    public static class Resources
    {
        public static Object Load(string path, Type systemTypeInstance)
        {
            // Any type but TextAsset gives null in this stub, unlike Unity, which loads other
            // asset types too.
            if (systemTypeInstance != typeof(TextAsset)) return null;
            foreach (string ext in new[] { ".json", ".txt" })
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                if (File.Exists(file)) return new TextAsset(File.ReadAllText(file));
            }
            return null;
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// This stub also fills public properties, which Unity's JsonUtility skips.
        /// </summary>
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
    }
}
