/// <summary>
/// Text effect choices: none, a shadow, or an upward shadow.
/// </summary>
public enum UITextEffect
{
	None,
	Shadow,
	ShadowUp
}
