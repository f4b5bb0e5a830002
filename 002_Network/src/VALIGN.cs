/// <summary>
/// Vertical alignment of HTML cells and blocks (the valign attribute).
/// </summary>
public enum VALIGN
{
	TOP,
	CENTER,
	BOTTOM
}
