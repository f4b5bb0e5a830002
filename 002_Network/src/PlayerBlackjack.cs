using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A blackjack seat. Keeps the seat's hands (BjInfo), the deal, hand and actions the server last
/// allowed (SetActions, from the desk ACTIONS event) and the decision countdown; the table
/// (Blackjack) feeds it the desk events and the dealer animator shows its chips and cards.
/// Subclasses: the local player (PlayerManualBlackjack) and other players (PlayerHostBlackjack).
/// </summary>
public abstract class PlayerBlackjack : PlayerBase
{
	protected Blackjack m_Table;
	protected BlackjackPlayerInfo m_Info;
	protected long m_DealID;
	protected int m_HandID = 1;
	protected BlackjackPlayerAction m_Actions = BlackjackPlayerAction.None;

	private float m_CountdownEnd;
	private int m_CardActions;

	public override PlayerInfo Info { get { return m_Info; } }
	public override Property Gift { get { return m_Info.Gift; } set { m_Info.Gift = value; } }

	public Blackjack Table { get { return m_Table; } }
	public BlackjackPlayerInfo BjInfo { get { return m_Info; } }
	public int HandId { get { return m_HandID; } }
	public long DealId { get { return m_DealID; } }
	public BlackjackPlayerAction Actions { get { return m_Actions; } }

	/// <summary>The seat's bet for this deal is confirmed.</summary>
	public bool Confirmed { get; private set; }

	/// <summary>Seconds left of the current decision, 0 when none runs.</summary>
	public float Countdown
	{
		get { return Mathf.Max(0f, m_CountdownEnd - Time.time); }
	}

	/// <summary>The camera zooms on this seat's payout.</summary>
	public virtual bool ZoomOnPayout { get { return false; } }

	/// <summary>Achievement pop-ups wait while this seat is dealt.</summary>
	public virtual bool MuteAchiviementsOnDeal { get { return false; } }

	public override void Initialize(Table _Table, PlayerInfo _Info, bool _Created)
	{
		m_Table = (Blackjack)_Table;
		m_Info = (BlackjackPlayerInfo)_Info;
		Leave = false;
		PlaceIndex = m_Info.Place;
		Money = m_Info.DAmount;
		LastWin = 0;
		m_HandID = m_Info.Hands.Length > 0 ? m_Info.Hands[0].Number : 1;
		m_Table.DealerAnimator.RegisterPlayer(this);
	}

	/// <summary>
	/// Stops reacting to server events; the seat keeps its view until Unitialize.
	/// </summary>
	public virtual void StopListening()
	{
		DisableHandAction();
		m_Actions = BlackjackPlayerAction.None;
	}

	public override void Unitialize()
	{
		StopListening();
		Leave = true;
		m_Table.DealerAnimator.UnregisterPlayer(this);
	}

	/// <summary>
	/// The server allows _Actions on hand _HandID of deal _DealID for _Countdown seconds of a
	/// _Timeout-second decision; None ends the decision.
	/// </summary>
	public virtual void SetActions(long _DealID, int _HandID, BlackjackPlayerAction _Actions, float _Timeout = 0, float _Countdown = 0)
	{
		m_DealID = _DealID;
		m_HandID = _HandID;
		m_Actions = _Actions;
		m_CountdownEnd = Time.time + _Countdown;

		if (_Actions == BlackjackPlayerAction.None || _Actions == BlackjackPlayerAction.Waiting)
			DisableHandAction();
		else
			EnableHandAction(_Actions, _Timeout, _Countdown);

		if ((_Actions & BlackjackPlayerAction.Bet) != 0)
			Confirmed = false;

		TryShowHand(false, false);
	}

	public bool HasAction(BlackjackPlayerAction _Action)
	{
		return (m_Actions & _Action) != 0;
	}

	public void SetConfirm(bool _Confirmed)
	{
		Confirmed = _Confirmed;
	}

	/// <summary>The hand the current actions are for, or null.</summary>
	public BlackjackHandInfo GetCurrHand()
	{
		return m_Info == null ? null : m_Info.GetHand(m_HandID);
	}

	public double GetTotalBetForAllHands()
	{
		double total = 0;
		foreach (BlackjackHandInfo hand in m_Info.Hands)
			total += hand.Amount;
		return total;
	}

	/// <summary>
	/// The seat's chip tray follows the money left on the table.
	/// </summary>
	public void UpdateStackValue()
	{
		Money = m_Info.DAmount;
		m_Table.TableSetup.PlayerPlaces[PlaceIndex].TrayPlace.Refresh(this);
	}

	/// <summary>
	/// Shows the score badges of the visible hands; a new hand or a decision brings them up.
	/// </summary>
	public virtual void TryShowHand(bool _NewHand, bool _Instant)
	{
		if (_NewHand || ShouldShowProgress())
			m_Table.DealerAnimator.EnableScoresVisibilityForHands(GetVisibleStatusHandList(), _Instant);
	}

	/// <summary>Hand descriptors whose scores are shown: this seat's hands.</summary>
	protected virtual List<BlackjackBaseDealerAnimator.HandDescriptor> GetVisibleStatusHandList()
	{
		List<BlackjackBaseDealerAnimator.HandDescriptor> list = new List<BlackjackBaseDealerAnimator.HandDescriptor>();
		int[] ids = BlackjackHandInfo.GetIds(m_Info.Hands);
		foreach (BlackjackHandInfo hand in m_Info.Hands)
			list.Add(new BlackjackBaseDealerAnimator.HandDescriptor(PlaceIndex, hand.Number, ids));
		return list;
	}

	/// <summary>The seat's timer shows while it has a decision to make.</summary>
	protected virtual bool ShouldShowProgress()
	{
		return m_Actions != BlackjackPlayerAction.None && m_Actions != BlackjackPlayerAction.Waiting;
	}

	/// <summary>A winning hand is paid.</summary>
	public void OnWin(double _Win)
	{
		LastWin = _Win;
		if (_Win > 0)
			PlayWinSound();
	}

	protected virtual void PlayWinSound()
	{
		m_Table.SimpleWinSound();
	}

	/// <summary>
	/// The decision ran out of time; the seat waits for the server.
	/// </summary>
	protected virtual void InvokeResetAction()
	{
		SetActions(m_DealID, m_HandID, BlackjackPlayerAction.None);
	}

	/// <summary>Cards for this seat start moving.</summary>
	public void CardActionBegin()
	{
		if (m_CardActions++ == 0)
			OnCardActionBegin();
	}

	/// <summary>Cards for this seat have landed.</summary>
	public void CardActionEnd()
	{
		if (m_CardActions > 0 && --m_CardActions == 0)
			OnCardActionEnd();
	}

	/// <summary>The seat's card animations have started; until they end the seat counts as busy.</summary>
	protected virtual void OnCardActionBegin()
	{
		m_Table.UpdateProgressAvailabilities();
	}

	protected virtual void OnCardActionEnd()
	{
		m_Table.UpdateProgressAvailabilities();
	}

	/// <summary>
	/// A decision starts: when its countdown runs out without an answer the actions are reset.
	/// </summary>
	protected virtual void EnableHandAction(BlackjackPlayerAction _Action, float _Timeout, float _Countdown)
	{
		CancelInvoke("InvokeResetAction");
		if (_Countdown > 0)
			Invoke("InvokeResetAction", _Countdown);
	}

	protected virtual void DisableHandAction()
	{
		CancelInvoke("InvokeResetAction");
	}

}
