using System;

/// <summary>
/// A blackjack desk event (the &lt;EVENT&gt; inside a desk notification) as parsed by
/// BlackjackNetUtils. Which fields are set depends on Type; the table (Blackjack) receives it
/// through Received once EventBuffer hands it over, one event per frame.
/// </summary>
public class BlackjackEventArgs : GameEventArgs
{
	public enum Kind
	{
		State,
		Join,
		Leave,
		Round,
		Actions,
		Card,
		Split,
		Insurance,
		OpenDealerCard,
		Result,
		Balance
	}

	/// <summary>
	/// Raised by Invoke for every blackjack desk event; listeners check TableID.
	/// </summary>
	public static event Action<BlackjackEventArgs> Received;

	public Kind Type;
	/// <summary>STATE: the whole desk.</summary>
	public BlackjackTableInfo Table;
	/// <summary>JOIN: the seated player.</summary>
	public BlackjackPlayerInfo Player;
	public ulong PlayerID;
	/// <summary>Seat, 0-based; BlackjackBaseDealerAnimator.DEALER_CARD_INDEX (3) is the dealer.</summary>
	public int Place;
	public int Hand = 1;
	/// <summary>SPLIT: the numbers of the two new hands.</summary>
	public int Hand1;
	public int Hand2;
	public long DealID;
	public BlackjackTableInfo.RoundType Round;
	public BlackjackPlayerAction Actions;
	public float Countdown;
	public float Timeout;
	/// <summary>CARD, OPEN: the card; null for the dealer's closed card.</summary>
	public CardInfo Card;
	/// <summary>SPLIT: the cards dealt to Hand1 and Hand2.</summary>
	public CardInfo[] Cards;
	public BlackjackHandState State = BlackjackHandState.PLAYING;
	public double Amount;
	public double FreeAmount;
	public double Win;
	public double DAmount;
	/// <summary>RESULT: one entry per hand (Place, Hand, State, Win, DAmount).</summary>
	public BlackjackEventArgs[] Results;

	public BlackjackEventArgs(ulong _TableID, Kind _Type) : base(_TableID)
	{
		Type = _Type;
	}

	public BlackjackEventArgs(BlackjackEventArgs _Original) : base(_Original)
	{
		Type = _Original.Type;
		Table = _Original.Table;
		Player = _Original.Player;
		PlayerID = _Original.PlayerID;
		Place = _Original.Place;
		Hand = _Original.Hand;
		Hand1 = _Original.Hand1;
		Hand2 = _Original.Hand2;
		DealID = _Original.DealID;
		Round = _Original.Round;
		Actions = _Original.Actions;
		Countdown = _Original.Countdown;
		Timeout = _Original.Timeout;
		Card = _Original.Card;
		Cards = _Original.Cards;
		State = _Original.State;
		Amount = _Original.Amount;
		FreeAmount = _Original.FreeAmount;
		Win = _Original.Win;
		DAmount = _Original.DAmount;
		Results = _Original.Results;
	}

	public override GameEventArgs Clone()
	{
		return new BlackjackEventArgs(this);
	}

	/// <summary>
	/// The balance goes to EventSink.BalanceUpdate as well, so the account follows it.
	/// </summary>
	public override void Invoke()
	{
		if (Type == Kind.Balance)
			EventSink.InvokeBalanceUpdate(new BalanceUpdateEventsArgs(Amount, FreeAmount));

		if (null != Received)
			Received(this);
	}
}
