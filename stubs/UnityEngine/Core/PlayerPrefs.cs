// Part of the engine stand-in (stubs/UnityEngine): PlayerPrefs, small saved settings kept in PlayerPrefs.json in the data folder (Application.persistentDataPath).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        /// <summary>One saved value: its kind ("int", "float" or "string") and its text.</summary>
        sealed class Entry
        {
            public string Kind { get; set; }
            public string Value { get; set; }
        }

        static Dictionary<string, Entry> s_Values;
        static bool s_Dirty;

        static string FilePath
        {
            // The values sit in a JSON file in the data folder. Unity keeps them in a per-platform
            // store instead, such as the registry on Windows or a plist on macOS.
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        static Dictionary<string, Entry> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = new Dictionary<string, Entry>();
                    if (File.Exists(FilePath))
                    {
                        s_Values = JsonSerializer.Deserialize<Dictionary<string, Entry>>(File.ReadAllText(FilePath)) ?? s_Values;
                    }
                    AppDomain.CurrentDomain.ProcessExit += (sender, e) => Save();
                }
                return s_Values;
            }
        }

        static void Set(string key, string kind, string value)
        {
            Values[key] = new Entry { Kind = kind, Value = value };
            s_Dirty = true;
        }

        static string Get(string key, string kind)
        {
            Entry e;
            if (Values.TryGetValue(key, out e) && e.Kind == kind)
            {
                return e.Value;
            }
            return null;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, "int", value.ToString(CultureInfo.InvariantCulture));
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static void SetString(string key, string value)
        {
            Set(key, "string", value ?? "");
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            string v = Get(key, "int");
            return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            string v = Get(key, "float");
            return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            return Get(key, "string") ?? defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteAll()
        {
            Values.Clear();
            s_Dirty = true;
        }

        /// <summary>Writes the values to the file (also done when the program exits).</summary>
        public static void Save()
        {
            if (s_Values == null || !s_Dirty)
            {
                return;
            }
            File.WriteAllText(FilePath, JsonSerializer.Serialize(s_Values, new JsonSerializerOptions { WriteIndented = true }));
            s_Dirty = false;
        }
    }
}
