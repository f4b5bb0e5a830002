using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts by key. The strings of a language are the text resource Languages/&lt;code&gt;
/// (Resources/Languages/en.txt): one KEY=text a line, lines starting with # are comments; a line
/// [SECTION] starts the texts of a section (such as DAILY_BONUS), which are looked up by section.
/// The device language is used when its file exists, English otherwise.
/// </summary>
public static class Language
{
    private const string DEFAULT_LANGUAGE = "en";
    private const string SHOW_LANGUAGE_KEYS_KEY = "ShowLanguageKeys";

    /// <summary>
    /// The texts by section; the texts before any section header are in the section "".
    /// </summary>
    private static Dictionary<string, Dictionary<string, string>> m_Strings;
    private static string m_Current;

    /// <summary>
    /// The code of the loaded language, sent to the server at login.
    /// </summary>
    public static string Current
    {
        get
        {
            Load();
            return m_Current;
        }
    }

    /// <summary>
    /// A debug aid: every text shows its key instead. Kept in the preferences, since the app
    /// restarts to show all texts again.
    /// </summary>
    public static bool ShowLanguageKeys
    {
        get { return PlayerPrefsController.GetInt(SHOW_LANGUAGE_KEYS_KEY, 0) == 1; }
        set { PlayerPrefsController.SetInt(SHOW_LANGUAGE_KEYS_KEY, value ? 1 : 0); }
    }

    public static string Get(string _Key)
    {
        return Get(_Key, false, null);
    }

    /// <summary>
    /// The text of a key. A missing key gives _Default, or the key itself when there is no default;
    /// it is logged unless _Silent (for keys built from server codes, which may have no text).
    /// </summary>
    public static string Get(string _Key, bool _Silent, string _Default)
    {
        return Get(_Key, string.Empty, _Silent, _Default);
    }

    /// <summary>
    /// The text of a key in a section, with the same fallbacks.
    /// </summary>
    public static string Get(string _Key, string _Section, bool _Silent, string _Default)
    {
        if (ShowLanguageKeys)
        {
            return _Key;
        }
        Load();
        Dictionary<string, string> section;
        string text;
        if (m_Strings.TryGetValue(_Section, out section) && section.TryGetValue(_Key, out text))
        {
            return text;
        }
        if (!_Silent)
        {
            Print.LogWarning("Language: no text for key " + _Section + "/" + _Key);
        }
        return _Default ?? _Key;
    }

    private static void Load()
    {
        if (m_Strings != null)
        {
            return;
        }
        // A device that names no language gets English.
        m_Current = HWUtils.getLanguageCode();
        TextAsset asset = string.IsNullOrEmpty(m_Current) ? null : Resources.Load("Languages/" + m_Current) as TextAsset;
        if (asset == null)
        {
            m_Current = DEFAULT_LANGUAGE;
            asset = Resources.Load("Languages/" + m_Current) as TextAsset;
        }

        Dictionary<string, string> section = new Dictionary<string, string>();
        m_Strings = new Dictionary<string, Dictionary<string, string>>();
        m_Strings[string.Empty] = section;
        if (asset == null)
        {
            Print.LogError("Language: cant load strings of " + m_Current);
            return;
        }
        foreach (string line in asset.text.Split('\n'))
        {
            string entry = line.TrimEnd('\r');
            if (entry.StartsWith("[") && entry.EndsWith("]"))
            {
                section = new Dictionary<string, string>();
                m_Strings[entry.Substring(1, entry.Length - 2)] = section;
                continue;
            }
            int separator = entry.IndexOf('=');
            if (entry.StartsWith("#") || separator <= 0)
            {
                continue;
            }
            section[entry.Substring(0, separator)] = entry.Substring(separator + 1);
        }
    }
}
