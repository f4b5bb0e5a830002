using System;

/// <summary>
/// Quick chat buttons. A message that is exactly one of the quick emoji is drawn large in the
/// chat balloon (GUIPlayerChatView).
/// </summary>
public static class UIFastButtonsPanel
{
	/// <summary>The emoji the quick buttons send.</summary>
	public static readonly string[] FAST_EMOJI = { ":)", ":(", ";)", ":D", ":P", ":O" };

	public static bool IsFastEmojiSymbol(string _Text)
	{
		return Array.IndexOf(FAST_EMOJI, _Text) >= 0;
	}
}
