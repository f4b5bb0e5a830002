/*
 * Shares one card atlas manager through a static field and a reference count. Each Instantiate
 * call adds a reference, and DestroyInstance removes one, destroying the object at zero.
 */
using UnityEngine;

public class CardAtlasManager : AbstractAtlasManager
{
	public static CardAtlasManager	instance;

	private int m_Refernces;

	//-------------------------------------------------------------------------------------------------------
	public static CardAtlasManager Instantiate()
	{
		if(instance == null)
		{
			instance = Utility.CreateObject<CardAtlasManager>(null, "CardAtlasManager");
		}
		// The first call also counts, so every Instantiate needs one matching DestroyInstance.
		if(instance != null)
			instance.m_Refernces++;

		return instance;
	}

	//-------------------------------------------------------------------------------------------------------
	public static void DestroyInstance()
	{
		if(instance == null)
			return;

		instance.m_Refernces--;

		// Two Instantiate calls need two DestroyInstance calls: 2 to 1 keeps the object, 1 to 0
		// destroys it.
		if(instance.m_Refernces == 0)
		{
			GameObject.DestroyImmediate(instance.gameObject);
			instance = null;
		}
	}

	//-------------------------------------------------------------------------------------------------------
	void Awake()
	{
		instance = this;
		Init();
	}

	protected override bool NewAtlasBehaviour { get { return false; } }
}
