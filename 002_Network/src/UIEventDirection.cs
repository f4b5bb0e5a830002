/// <summary>
/// Direction of a swipe; None when the swipe lies too far from every axis.
/// </summary>
public enum UIEventDirection
{
	None,
	Up,
	Down,
	Left,
	Right
}
