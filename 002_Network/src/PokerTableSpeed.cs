/// <summary>
/// Lobby filter on poker desk speed.
/// </summary>
public enum PokerTableSpeed
{
	Any,
	Normal,
	Fast
}
