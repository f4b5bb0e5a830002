/// <summary>
/// Writing direction of one character. LeftToRight is 0: RtlTextReverter stops its scan for the
/// line direction at a zero (strong left-to-right) direction.
/// </summary>
public enum CharHunkDirection
{
	LeftToRight,
	RightToLeft,
	Neutral,
	Paired
}
