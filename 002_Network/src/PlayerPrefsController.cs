/*
 * Forwards each call unchanged to Unity's PlayerPrefs, with no caching, key prefix or conversion,
 * so every read and write behaves exactly as PlayerPrefs does.
 */
using UnityEngine;

/// <summary>
/// The game's only way to the engine's PlayerPrefs, so every stored setting goes through one
/// place.
/// </summary>
public static class PlayerPrefsController
{
    public static bool HasKey(string _Key)
    {
        return PlayerPrefs.HasKey(_Key);
    }

    /// <summary>
    /// The default comes back only when the key is absent.
    /// </summary>
    public static int GetInt(string _Key, int _Default)
    {
        return PlayerPrefs.GetInt(_Key, _Default);
    }

    public static void SetInt(string _Key, int _Value)
    {
        PlayerPrefs.SetInt(_Key, _Value);
    }

    public static float GetFloat(string _Key, float _Default)
    {
        return PlayerPrefs.GetFloat(_Key, _Default);
    }

    public static void SetFloat(string _Key, float _Value)
    {
        PlayerPrefs.SetFloat(_Key, _Value);
    }

    public static string GetString(string _Key, string _Default)
    {
        return PlayerPrefs.GetString(_Key, _Default);
    }

    public static void SetString(string _Key, string _Value)
    {
        PlayerPrefs.SetString(_Key, _Value);
    }

    public static void DeleteKey(string _Key)
    {
        PlayerPrefs.DeleteKey(_Key);
    }

    /// <summary>
    /// Set calls alone change the stored values in memory; Save writes them out to persistent
    /// storage.
    /// </summary>
    public static void Save()
    {
        PlayerPrefs.Save();
    }
}
