/// <summary>
/// Lobby filter for VIP poker desks.
/// </summary>
public enum PokerTableVIP
{
	DoNotShowVIP,
	ShowVIP
}
