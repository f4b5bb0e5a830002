/// <summary>
/// Scale factor options isHX, is1X and is2X, with isHX as the zero value.
/// </summary>
public enum UIScaleFactor
{
	isHX,
	is1X,
	is2X
}
