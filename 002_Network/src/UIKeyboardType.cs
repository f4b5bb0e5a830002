/// <summary>
/// Kinds of keyboard for text input: email, password, message and plain text.
/// </summary>
public enum UIKeyboardType
{
	Email,
	Password,
	Message,
	Text
}
