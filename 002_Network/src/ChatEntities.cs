/// <summary>
/// Chat list entries: a labelled action or a message with sender details, sharing an abstract base.
/// </summary>
public class ChatAction : ChatEntity
{
	public string Label;
	public System.Action Action;
}

public abstract class ChatEntity
{
	protected ChatEntity()
	{

	}
}

public class ChatText : ChatEntity
{
	public string Text;
	public System.DateTime Date;
	public string Nick;
	public string Avatar;
	public ulong PlayerID;
}
