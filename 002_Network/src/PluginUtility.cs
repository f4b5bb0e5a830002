using UnityEngine;

/// <summary>
/// Helpers for the self-creating plugin singletons.
/// </summary>
public static class PluginUtility
{
    /// <summary>
    /// Creates the single object of a plugin: a GameObject named after the type, kept across scene
    /// loads, holding the component (whose Awake publishes the instance).
    /// </summary>
    public static T CreateSinglton<T>() where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name);
        Object.DontDestroyOnLoad(go);
        return go.AddComponent<T>();
    }
}
