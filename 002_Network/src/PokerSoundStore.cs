/// <summary>
/// Poker sound store, with its prefab path held as a constant.
/// </summary>
public class PokerSoundStore : SoundStore
{
		public const string PREFAB_PATH = "Prefabs/PokerSoundStore";
}
