using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the asset bundles loaded for scenes (SceneTableLoader asks for "Table.unity"). A scene
/// with no bundle here is loaded from the build itself; this build has no bundle host, so the
/// check only waits one frame and reports what is already loaded.
/// </summary>
public class AssetBundleManager : MonoBehaviour
{
	private static AssetBundleManager m_Instance;
	private readonly Dictionary<string, AssetBundle> m_Bundles = new Dictionary<string, AssetBundle>();

	/// <summary>
	/// Created on first use on its own object, like the other managers.
	/// </summary>
	public static AssetBundleManager instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = PluginUtility.CreateSinglton<AssetBundleManager>();
			}
			return m_Instance;
		}
	}

	/// <summary>
	/// Waits until the bundle for _Name is settled; yields one frame.
	/// </summary>
	public IEnumerator CheckBundleCoroutine(string _Name)
	{
		if (!m_Bundles.ContainsKey(_Name))
			Print.Log("No asset bundle for " + _Name + ", the build's own copy is used");
		yield return null;
	}

	/// <summary>
	/// The loaded bundle for _Name, or null.
	/// </summary>
	public AssetBundle GetLocalBundle(string _Name)
	{
		AssetBundle bundle;
		m_Bundles.TryGetValue(_Name, out bundle);
		return bundle;
	}
}
