using UnityEngine;

/// <summary>
/// A seat at a table: who sits there (Info), the money in front of the player and the seat's
/// state. The game's subclass fills it from server data in Initialize and marks it left in
/// Unitialize. Dialogs opened for the seat (e.g. the in-game buy-in) are held by it and close
/// when it goes.
/// </summary>
public abstract class PlayerBase : UINodeObserver
{
	public abstract PlayerType Type { get; }

	public abstract PlayerInfo Info { get; }

	/// <summary>Money the player has on the table.</summary>
	public virtual double Money { get; set; }

	/// <summary>Win of the last round.</summary>
	public virtual double LastWin { get; set; }

	/// <summary>Seat, 0-based.</summary>
	public virtual int PlaceIndex { get; set; }

	/// <summary>Set once the player has left the seat.</summary>
	public virtual bool Leave { get; set; }

	public virtual Property Gift { get; set; }

	/// <summary>The player's chat is hidden (Table.AddChatText).</summary>
	public virtual bool Muted { get; set; }

	/// <param name="_Created">False when the player was already seated before this client saw the table.</param>
	public abstract void Initialize(Table _Table, PlayerInfo _Info, bool _Created);

	public abstract void Unitialize();
}
