/// <summary>
/// Side of the seat panel that the player's balloons and chips open towards.
/// </summary>
public enum PlayerViewOrientation
{
	Left,
	Right
}
