using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The score badge of one hand (a GUICardStatus from the dealer animator's prefab): shows the
/// blackjack score of the hand's open cards, tinted by the hand state, beside the hand's cards.
/// </summary>
public class GUIHandStatus
{
	private readonly Blackjack m_Blackjack;
	private readonly GUICardStatus m_Badge;
	private BlackjackBaseDealerAnimator.Hand m_Hand;
	private BlackjackHandState m_State = BlackjackHandState.NONE;
	private bool m_Visible;
	private bool m_HardHand;

	/// <summary>The badge jumps when its state is next set.</summary>
	public bool Jump { get; set; }

	private GUIHandStatus(Blackjack _Blackjack)
	{
		m_Blackjack = _Blackjack;
		m_Badge = _Blackjack.DealerAnimator.CreateCardStatusRight();
	}

	public static GUIHandStatus Instantiate(Blackjack _Blackjack)
	{
		return new GUIHandStatus(_Blackjack);
	}

	/// <summary>
	/// Score of the open cards (a null card is the dealer's closed card): aces count 11 while the
	/// total stays at most 21, otherwise 1; pictures count 10.
	/// </summary>
	public static int Score(IEnumerable<CardInfo> _Cards, out bool _Soft)
	{
		int total = 0;
		int aces = 0;
		foreach (CardInfo card in _Cards)
		{
			if (card == null)
				continue;
			if (card.Value == CardValue.Ace)
			{
				aces++;
				total += 1;
			}
			else
			{
				total += Mathf.Min(10, (int)card.Value);
			}
		}
		_Soft = aces > 0 && total + 10 <= 21;
		return _Soft ? total + 10 : total;
	}

	/// <summary>
	/// Badge text: "" without open cards, "7/17" for a soft total under 21, else the total.
	/// A hard hand (_HardHand, e.g. after the round) shows only the best total.
	/// </summary>
	public static string ScoreText(IEnumerable<CardInfo> _Cards, bool _HardHand)
	{
		bool soft;
		List<CardInfo> open = new List<CardInfo>(_Cards);
		open.RemoveAll(c => c == null);
		if (open.Count == 0)
			return string.Empty;
		int score = Score(open, out soft);
		if (soft && score < 21 && !_HardHand)
			return string.Format("{0}/{1}", score - 10, score);
		return score.ToString();
	}

	public void SetVisibility(bool _Visible, bool _Instant = false)
	{
		m_Visible = _Visible;
		UpdateScores(_Instant);
	}

	/// <summary>
	/// _Opponent: the hand belongs to another player; _HideReasons: GUIBlackjackCircleTimerBank.HideReasons.
	/// </summary>
	public void SetState(BlackjackHandState _State, BlackjackBaseDealerAnimator.Hand _Hand, bool _HardHand = false, bool _Opponent = false,
		double _Win = -1, int _HideReasons = 0, bool _ShowAttention = false)
	{
		m_State = _State;
		m_HardHand = _HardHand;
		if (_Hand != null)
			m_Hand = _Hand;
		if (m_Badge != null)
			m_Badge.UpdateStyle(_State, _Opponent, m_Hand != null && m_Blackjack.DealerAnimator.HandIsDealer(m_Hand));
		UpdateScores(!Jump);
		Jump = false;
	}

	/// <summary>
	/// Recounts the score; _NewCard shows the badge for the card just dealt.
	/// </summary>
	public void UpdateScores(bool _Instant, bool _NewCard = false)
	{
		if (_NewCard)
			m_Visible = true;
		if (m_Badge == null)
			return;

		List<CardInfo> cards = new List<CardInfo>();
		if (m_Hand != null)
		{
			foreach (Card card in m_Hand.Cards)
				cards.Add(card.Info);
		}
		string text = ScoreText(cards, m_HardHand);
		m_Badge.SetScores(text);
		m_Badge.SetAlpha(m_Visible && text.Length > 0 ? 1f : 0f);
		if (m_Hand != null)
			m_Badge.Goto(m_Hand.GetHandStatusPos(), _Instant);
	}

	public void Remove()
	{
		if (m_Badge != null)
			Object.Destroy(m_Badge.gameObject);
	}
}
