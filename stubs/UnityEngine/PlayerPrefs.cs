// Stand-in for Unity's PlayerPrefs: keys kept in a file (prefs.txt) in the folder that the
// program's settings name, so progress lasts between runs.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Unity keeps prefs in a platform store such as the Windows registry or a macOS plist, while
    /// this stub keeps them in a tab-separated text file with one typed line per key, read in full
    /// on first access.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        static bool s_bDirty;
        static string s_sFolder = Path.Combine(System.AppContext.BaseDirectory, "prefs");

        /// <summary> The folder of the prefs file; setting it reloads the prefs from there. </summary>
        public static string Folder
        {
            get { return s_sFolder; }
            set { s_sFolder = value; s_Values = null; }
        }
        static string FilePath { get { return Path.Combine(s_sFolder, "prefs.txt"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return s_Values;
                foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
                {
                    string[] part = line.Split('\t');
                    if (part.Length != 3) continue;
                    string key = Unescape(part[1]), value = Unescape(part[2]);
                    if (part[0] == "i") s_Values[key] = int.Parse(value, CultureInfo.InvariantCulture);
                    else if (part[0] == "f") s_Values[key] = float.Parse(value, CultureInfo.InvariantCulture);
                    else s_Values[key] = value;
                }
                return s_Values;
            }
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

        static void Set(string key, object value) { Values[key] = value; s_bDirty = true; }
        static T Get<T>(string key, T defaultValue) { return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue; }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key) { return Get(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) s_bDirty = true; }
        public static void DeleteAll() { Values.Clear(); s_bDirty = true; }

        /// <summary> Writes the file if anything changed (the Engine calls it at the end of each frame). </summary>
        public static void Save()
        {
            if (!s_bDirty) return;
            s_bDirty = false;
            Directory.CreateDirectory(s_sFolder);
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> kv in Values)
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string value = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : System.Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(value)).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString(), Encoding.UTF8);
        }
    }
}
