using System;

/// <summary>
/// Actions the server allows the seat right now; a bit mask (e.g. Hit | Stand | Double).
/// On the wire it is the ACTIONS attribute, a comma list of these names.
/// </summary>
[Flags]
public enum BlackjackPlayerAction
{
	None = 0,
	Bet = 1,
	Insurance = 2,
	Hit = 4,
	Stand = 8,
	Split = 16,
	Double = 32,
	Waiting = 64
}
