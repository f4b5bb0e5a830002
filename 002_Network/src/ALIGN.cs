/// <summary>
/// Horizontal alignment of HTML blocks and text (the align attribute).
/// </summary>
public enum ALIGN
{
	LEFT,
	CENTER,
	RIGHT
}
