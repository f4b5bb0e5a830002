/// <summary>
/// Mirroring mode for UI content: none, horizontal or vertical.
/// </summary>
public enum UIReflectType
{
	None,
	Horizontal,
	Vertical
}
