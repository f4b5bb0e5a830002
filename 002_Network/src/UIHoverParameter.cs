/// <summary>
/// Choices for a hover value: the constants zero and one, or phase-based terms.
/// </summary>
public enum UIHoverParameter
{
	ZERO = 0,
	ONE,
	PHASE,
	ONE_MINUS_PHASE,
	PHASE_DOUBLE,
	ONE_MINUS_PHASE_DOUBLE
}
