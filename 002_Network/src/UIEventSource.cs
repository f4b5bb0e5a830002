/// <summary>
/// What produced a UIEvent.
/// </summary>
public enum UIEventSource
{
	None,
	Touch,
	Keyboard
}
