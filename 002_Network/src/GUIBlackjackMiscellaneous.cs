using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The blackjack table's value labels and hint balloons: the bet value over each hand's chip
/// stack, the insurance value, and the "wait for the next round" and insurance hints.
/// </summary>
public class GUIBlackjackMiscellaneous : UINode
{
	private const float HINT_TIME = 3f;
	private static readonly Rect VALUE_RECT = new Rect(-50f, -15f, 100f, 30f);

	private Blackjack m_Blackjack;
	private readonly Dictionary<PlayerBlackjack, List<GUIStackValue>> m_StackValues = new Dictionary<PlayerBlackjack, List<GUIStackValue>>();
	private readonly Dictionary<PlayerBlackjack, GUIStackValue> m_InsuranceValues = new Dictionary<PlayerBlackjack, GUIStackValue>();
	private UINode m_Hint;

	public static GUIBlackjackMiscellaneous Instantiate(Blackjack _Blackjack)
	{
		GUIBlackjackMiscellaneous misc = UITools.CreateObject<GUIBlackjackMiscellaneous>(_Blackjack, "Miscellaneous");
		misc.Create(UICamera.viewPort);
		misc.m_Blackjack = _Blackjack;
		return misc;
	}

	/// <summary>
	/// Shows the bet of each of the player's hands over its stack; _Temporary labels go after a
	/// moment.
	/// </summary>
	public void ShowStackValue(PlayerBlackjack _Player, bool _Temporary = false)
	{
		RemoveStackValue(_Player, true);
		List<GUIStackValue> values = new List<GUIStackValue>();
		foreach (BlackjackHandInfo hand in _Player.BjInfo.Hands)
		{
			if (hand.Amount <= 0)
				continue;
			values.Add(GUIStackValue.Instantiate(this, "stack_value", VALUE_RECT, hand.Amount, _Player, hand.Number, m_Blackjack, true, _Temporary, false));
		}
		m_StackValues[_Player] = values;
	}

	public void ShowInsuranceValue(PlayerBlackjack _Player)
	{
		GUIStackValue old;
		if (m_InsuranceValues.TryGetValue(_Player, out old) && old.IsNotNULL())
			old.Disappear();

		BlackjackHandInfo hand = _Player.GetCurrHand();
		if (hand == null || hand.Insurance <= 0)
			return;
		m_InsuranceValues[_Player] = GUIStackValue.Instantiate(this, "insurance_value", VALUE_RECT, hand.Insurance, _Player, hand.Number, m_Blackjack, true, false, true);
	}

	/// <summary>Removes the player's bet labels, at once or with a fade.</summary>
	public void RemoveStackValue(PlayerBlackjack _Player, bool _Instant)
	{
		List<GUIStackValue> values;
		if (!m_StackValues.TryGetValue(_Player, out values))
			return;
		foreach (GUIStackValue value in values)
		{
			if (value.IsNULL())
				continue;
			if (_Instant)
				value.Remove();
			else
				value.Disappear();
		}
		m_StackValues.Remove(_Player);
	}

	public void ShowWaitForNextRoundBaloon()
	{
		ShowHint(Language.Get("BLACKJACK_WAIT_NEXT_ROUND"));
	}

	public void ShowInsurranceBalloon()
	{
		ShowHint(Language.Get("BLACKJACK_INSURANCE_OFFER"));
	}

	private void ShowHint(string _Text)
	{
		if (m_Hint.IsNotNULL())
			m_Hint.Remove();
		Rect rect = new Rect(RectInLCS.center.x - 200f, RectInLCS.y + RectInLCS.height * 0.3f, 400f, 40f);
		m_Hint = UINode.Create(this, "hint", rect);
		UIText.Create(m_Hint, "text", m_Hint.RectInLCS, _Text, UIRender.GetStyle("game_hint_baloon"));
		m_Hint.Remove(HINT_TIME);
	}
}
