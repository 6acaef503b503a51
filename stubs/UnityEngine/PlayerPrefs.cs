// Stand-in for Unity's UnityEngine.PlayerPrefs (kept in playerprefs.json in the data folder, written on every change).
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static JObject data = new JObject();
        static string file;

        internal static void Load(string folder)
        {
            file = Path.Combine(folder, "playerprefs.json");
            data = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
        }

        public static bool HasKey(string key) => data[key] != null;
        public static int GetInt(string key, int defaultValue = 0) => data[key]?.Type == JTokenType.Integer ? (int)data[key] : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => data[key]?.Type == JTokenType.Float ? (float)data[key] : defaultValue;
        public static string GetString(string key, string defaultValue = "") => data[key]?.Type == JTokenType.String ? (string)data[key] : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);

        public static void DeleteKey(string key)
        {
            data.Remove(key);
            Save();
        }

        public static void Save() => File.WriteAllText(file, data.ToString());

        static void Set(string key, JToken value)
        {
            // Every change is written to the file at once. Unity keeps changes in memory until
            // Save is called or the application quits.
            data[key] = value;
            Save();
        }
    }
}
