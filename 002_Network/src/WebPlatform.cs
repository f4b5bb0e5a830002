/// <summary>
/// Web platforms a value can name, with NONE as the zero default.
/// </summary>
public enum WebPlatform
{
	NONE,
	FACEBOOK,
	SITE,
	VK,
	YAHOO
}
