// Stand-in for the Unity engine: PlayerPrefs kept in a file, read at start and written by Save() and
// at quit. The file is $PLAYERPREFS_PATH, by default PlayerPrefs.txt in the user's local app data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> values;

        static string Path => Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "PlayerPrefs.txt");

        // One line a key: the key, i or s, and the value, separated by tabs.
        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, object>();
                    if (File.Exists(Path))
                    {
                        foreach (var line in File.ReadAllLines(Path).Select(l => l.Split('\t', 3)))
                            values[line[0]] = line[1] == "i" ? int.Parse(line[2]) : line[2];
                    }
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value;
        public static void DeleteAll() => Values.Clear();

        public static void Save() =>
            File.WriteAllLines(Path, Values.Select(p => p.Key + "\t" + (p.Value is int ? "i" : "s") + "\t" + p.Value));
    }
}
