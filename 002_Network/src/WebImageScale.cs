/// <summary>
/// Scale choices for web images: none, half, normal or double.
/// </summary>
public enum WebImageScale
{
	NONE,
	HALF,
	NORMAL,
	DOUBLE
}
