// Plain stand-in for Unity's engine: saved preferences kept in a plain text file, one "key<TAB>value"
// a line. The environment variable PLAYERPREFS names the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        /// <summary>
        /// Holds only integer values, unlike Unity's PlayerPrefs, which also keeps floats and
        /// strings.
        /// </summary>
        private static Dictionary<string, int> _values;

        public static string FilePath
        {
            get
            {
                return Environment.GetEnvironmentVariable("PLAYERPREFS")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".bubbles-playerprefs.txt");
            }
        }

        internal static void Reload()
        {
            _values = new Dictionary<string, int>();
            if (File.Exists(FilePath))
            {
                foreach (var line in File.ReadAllLines(FilePath))
                {
                    int tab = line.LastIndexOf('\t');
                    if (tab > 0)
                    {
                        _values[line.Substring(0, tab)] = int.Parse(line.Substring(tab + 1));
                    }
                }
            }
        }

        private static Dictionary<string, int> Values
        {
            get
            {
                if (_values == null)
                {
                    Reload();
                }
                return _values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteAll()
        {
            Values.Clear();
        }

        public static void Save()
        {
            var text = new StringBuilder();
            foreach (var pair in Values)
            {
                text.Append(pair.Key).Append('\t').Append(pair.Value).Append('\n');
            }
            string directory = Path.GetDirectoryName(Path.GetFullPath(FilePath));
            Directory.CreateDirectory(directory);
            File.WriteAllText(FilePath, text.ToString());
        }
    }
}
