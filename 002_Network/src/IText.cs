/// <summary>
/// A node that shows a text which can be read and replaced.
/// </summary>
public interface IText
{
	string Text { get; set; }
}
