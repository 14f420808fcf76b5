// Stand-in for Unity's PlayerPrefs (own code, written from the game's callers): persisted in <data dir>/playerprefs.txt.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        // line format: <kind>\t<escaped key>\t<escaped value>, kind = i (int), f (float), s (string)
        static Dictionary<string, KeyValuePair<char, string>> values;
        static readonly object gate = new object();

        static string FilePath { get { return Path.Combine(Scenes.DataDir(), "playerprefs.txt"); } }

        static Dictionary<string, KeyValuePair<char, string>> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, KeyValuePair<char, string>>();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath, Encoding.UTF8))
                    {
                        var p = line.Split('\t');
                        if (p.Length == 3 && p[0].Length == 1) values[Unescape(p[1])] = new KeyValuePair<char, string>(p[0][0], Unescape(p[2]));
                    }
                return values;
            }
        }
        static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char c = s[++i];
                    sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }
        static void Put(string key, char kind, string v)
        {
            // Every set rewrites the whole file at once, unlike Unity, which keeps changes in
            // memory until Save is called or the application quits.
            lock (gate) { Values[key] = new KeyValuePair<char, string>(kind, v); Save(); }
        }
        static bool Get(string key, char kind, out string v)
        {
            lock (gate)
            {
                v = null;
                if (key == null || !Values.TryGetValue(key, out var kv) || kv.Key != kind) return false;
                v = kv.Value; return true;
            }
        }

        public static void SetInt(string key, int value) { Put(key, 'i', value.ToString(CultureInfo.InvariantCulture)); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, 'i', out var v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static void SetFloat(string key, float value) { Put(key, 'f', value.ToString("R", CultureInfo.InvariantCulture)); }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, 'f', out var v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static void SetString(string key, string value) { Put(key, 's', value ?? ""); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, 's', out var v) ? v : defaultValue; }
        public static bool HasKey(string key) { lock (gate) return key != null && Values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (gate) { if (Values.Remove(key)) Save(); } }
        public static void DeleteAll() { lock (gate) { Values.Clear(); Save(); } }
        public static void Save()
        {
            lock (gate)
            {
                var sb = new StringBuilder();
                foreach (var kv in Values) sb.Append(kv.Value.Key).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value.Value)).Append('\n');
                var tmp = FilePath + ".tmp";
                File.WriteAllText(tmp, sb.ToString(), new UTF8Encoding(false));
                File.Move(tmp, FilePath, true);
            }
        }
    }
}
