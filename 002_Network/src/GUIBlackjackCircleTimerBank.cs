using System;

/// <summary>
/// The round-result banner over a hand status (GUIHandStatus.SetState) and why it is hidden.
/// </summary>
public static class GUIBlackjackCircleTimerBank
{
	/// <summary>
	/// Reasons to hide the banner; ManualHide hides it (dealer hand, forced), ShowResult shows the
	/// result.
	/// </summary>
	[Flags]
	public enum HideReasons
	{
		None = 0,
		ManualHide = 1,
		ShowResult = 2
	}
}
