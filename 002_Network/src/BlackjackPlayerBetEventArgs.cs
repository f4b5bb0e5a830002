/// <summary>
/// A seat's bet changed (desk event TYPE="BET"): the hand's new total Amount, the player's money
/// left on the table DAmount, and whether the bet is confirmed.
/// </summary>
public class BlackjackPlayerBetEventArgs : GameEventArgs
{
	public BlackjackPlayerBetEventArgs(ulong _TableID, int _PlaceID, long _DealID, int _HandID, double _Amount, double _DAmount, bool _Confirmed) : base(_TableID)
	{
		PlaceID = _PlaceID;
		DealID = _DealID;
		HandID = _HandID;
		Amount = _Amount;
		DAmount = _DAmount;
		Confirmed = _Confirmed;
	}

	public int PlaceID { get; private set; }
	public long DealID { get; private set; }
	public int HandID { get; private set; }
	public double Amount { get; private set; }
	public double DAmount { get; private set; }
	public bool Confirmed { get; private set; }

	public override void Invoke()
	{
		EventSink.InvokeBlackjackPlayerBet(this);
	}
}
