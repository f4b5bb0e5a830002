/// <summary>
/// Shadow quality; each name is also a shader keyword (ShadowSystem). UNKNOWN is the unset
/// default.
/// </summary>
public enum ShadowLevelType
{
	UNKNOWN,
	NO_SHADOW
}
