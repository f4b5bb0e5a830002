// Stand-in for UnityEngine.PlayerPrefs: int/float/string values by key, kept in memory and written to
// persistentDataPath/playerprefs.xml by Save (and on Application.Quit), read back at first use.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FILE_NAME = "playerprefs.xml";

        /// <summary>
        /// The lock lets any thread call these methods. Unity's PlayerPrefs may only be called from
        /// the main thread and throws elsewhere.
        /// </summary>
        private static readonly object s_Lock = new object();
        private static Dictionary<string, object> s_Values;

        private static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values == null)
                {
                    s_Values = Read(Path.Combine(Application.persistentDataPath, FILE_NAME));
                }
                return s_Values;
            }
        }

        public static void SetInt(string key, int value)
        {
            lock (s_Lock)
            {
                Values[key] = value;
            }
        }

        public static void SetFloat(string key, float value)
        {
            lock (s_Lock)
            {
                Values[key] = value;
            }
        }

        public static void SetString(string key, string value)
        {
            lock (s_Lock)
            {
                Values[key] = value ?? string.Empty;
            }
        }

        /// <summary>
        /// The stored int, or defaultValue when the key is missing or holds another type.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0)
        {
            lock (s_Lock)
            {
                object value;
                return Values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
            }
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            lock (s_Lock)
            {
                object value;
                return Values.TryGetValue(key, out value) && value is float ? (float)value : defaultValue;
            }
        }

        public static string GetString(string key, string defaultValue = "")
        {
            lock (s_Lock)
            {
                object value;
                return Values.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
            }
        }

        public static bool HasKey(string key)
        {
            lock (s_Lock)
            {
                return Values.ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (s_Lock)
            {
                Values.Remove(key);
            }
        }

        /// <summary>
        /// Writes every value to the prefs file.
        /// </summary>
        public static void Save()
        {
            lock (s_Lock)
            {
                Write(Path.Combine(Application.persistentDataPath, FILE_NAME), Values);
            }
        }

        /// <summary>
        /// Reads a typed key/value file: &lt;map&gt;&lt;int name="k" value="1"/&gt;&lt;float .../&gt;&lt;string name="k"&gt;text&lt;/string&gt;&lt;/map&gt;
        /// (the layout of an Android shared preferences file; long and boolean also appear there).
        /// </summary>
        internal static Dictionary<string, object> Read(string _Path)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            if (!File.Exists(_Path))
            {
                return values;
            }
            foreach (XElement element in XDocument.Load(_Path).Root.Elements())
            {
                string name = (string)element.Attribute("name");
                string value = (string)element.Attribute("value");
                switch (element.Name.LocalName)
                {
                case "int":
                    values[name] = int.Parse(value, CultureInfo.InvariantCulture);
                    break;
                case "long":
                    values[name] = long.Parse(value, CultureInfo.InvariantCulture);
                    break;
                case "float":
                    values[name] = float.Parse(value, CultureInfo.InvariantCulture);
                    break;
                case "boolean":
                    values[name] = value == "true";
                    break;
                case "string":
                    values[name] = element.Value;
                    break;
                }
            }
            return values;
        }

        internal static void Write(string _Path, Dictionary<string, object> _Values)
        {
            XElement map = new XElement("map");
            foreach (KeyValuePair<string, object> pair in _Values)
            {
                object value = pair.Value;
                if (value is string)
                {
                    map.Add(new XElement("string", new XAttribute("name", pair.Key), (string)value));
                    continue;
                }
                string type = value is int ? "int" : value is long ? "long" : value is float ? "float" : "boolean";
                string text = value is bool ? ((bool)value ? "true" : "false") : System.Convert.ToString(value, CultureInfo.InvariantCulture);
                map.Add(new XElement(type, new XAttribute("name", pair.Key), new XAttribute("value", text)));
            }
            Directory.CreateDirectory(Path.GetDirectoryName(_Path));
            string temp = _Path + ".tmp";
            new XDocument(map).Save(temp);
            File.Move(temp, _Path, true);
        }
    }
}
