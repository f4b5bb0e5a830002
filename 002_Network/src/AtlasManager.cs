/// <summary>
/// Requests singleton creation on first use of the type; Awake publishes the instance.
/// </summary>
public class AtlasManager : AbstractAtlasManager
{
	static AtlasManager()
	{
		PluginUtility.CreateSinglton<AtlasManager>();
	}

	public static AtlasManager instance { get; set; }

	void Awake()
	{
		instance = this;
	}
}
