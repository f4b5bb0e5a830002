using System;

/// <summary>
/// Choices the local player made ahead of time; they fire when the matching round and action
/// arrive (PlayerManualBlackjack.CheckDeferedAction). A bit mask.
/// </summary>
[Flags]
public enum BlackjackDeferedAction
{
	None = 0,
	Insurance = 1,
	Split = 2,
	Repeat = 4
}
