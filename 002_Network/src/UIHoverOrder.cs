/// <summary>
/// Where a hover effect sits relative to the label: below it, between the content, or above it.
/// </summary>
public enum UIHoverOrder
{
	BELOW_LABEL = 0,
	BETWEEN_CONTENT,
	ABOVE_LABEL
}
