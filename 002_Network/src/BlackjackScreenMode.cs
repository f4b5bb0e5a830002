/// <summary>
/// Layouts of the HD blackjack control bar and its chat area.
/// </summary>
public enum BlackjackScreenMode
{
	DownChat,
	OpenChat,
	LeftChat,
	RightChat,
	CenterChat,
	CenterChatReflect
}
