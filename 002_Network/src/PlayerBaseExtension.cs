/// <summary>
/// Helpers on seats.
/// </summary>
public static class PlayerBaseExtension
{
	/// <summary>
	/// True while the seat object still exists and the player has not left; delayed callbacks
	/// check it before touching the seat.
	/// </summary>
	public static bool InGame(this PlayerBase _Player)
	{
		return _Player != null && !_Player.Leave;
	}
}
