/// <summary>
/// Poker desk speed, DESK@SPEED.
/// </summary>
public enum PokerSpeedType
{
	NORMAL,
	FAST
}
