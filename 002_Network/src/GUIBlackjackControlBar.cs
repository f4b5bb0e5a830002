using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The local player's blackjack buttons, one row per round: deal, repeat, double bet and clear in
/// the betting round (with a row of the table's chips above them), insurance yes/no, and hit, stand, double and split in the decisions round;
/// buttons show only for the actions the server allows (UpdateActions).
/// </summary>
public class GUIBlackjackControlBar : UINode
{
	private const float BUTTON_WIDTH = 120f;
	private const float BUTTON_HEIGHT = 60f;
	private const float BUTTON_GAP = 10f;

	private readonly List<UIButton> m_Buttons = new List<UIButton>();

	public BlackjackPlayerAction Actions { get; private set; }
	public BlackjackTableInfo.RoundType Round { get; private set; }

	public static GUIBlackjackControlBar Instantiate(UINode _Group)
	{
		GUIBlackjackControlBar bar = UITools.CreateObject<GUIBlackjackControlBar>(_Group, "ControlBar");
		bar.Create(UICamera.viewPort);
		return bar;
	}

	/// <summary>
	/// Rebuilds the buttons for _Round with _Actions of _Player; RoundType.None hides the bar.
	/// </summary>
	public void UpdateActions(BlackjackPlayerAction _Actions, PlayerManualBlackjack _Player, BlackjackTableInfo.RoundType _Round)
	{
		Actions = _Actions;
		Round = _Round;
		foreach (UIButton button in m_Buttons)
		{
			if (button.IsNotNULL())
				button.Remove();
		}
		m_Buttons.Clear();

		switch (_Round)
		{
		case BlackjackTableInfo.RoundType.Bets:
			AddButton("BLACKJACK_DEAL", _Player.DealAvaible(), _Player.Deal);
			AddButton("BLACKJACK_REPEAT", _Player.RepeatBetAvaible(), _Player.RepeatBet);
			AddButton("BLACKJACK_DOUBLE_BET", _Player.DoubleBetAvaible(), _Player.DoubleBet);
			AddButton("BLACKJACK_CLEAR", _Player.RemoveAllAvaible(), _Player.RemoveAll);
			// A row of the table's chips above: a tap puts one more such chip on the hand.
			long[] chips = GetComponentInParent<Blackjack>().ChipCategories();
			for (int i = 0; i < chips.Length; i++)
			{
				double chip = chips[i];
				Rect rect = new Rect(RectInLCS.center.x - (BUTTON_WIDTH + BUTTON_GAP) * (chips.Length * 0.5f - i), RectInLCS.yMax - (BUTTON_HEIGHT + BUTTON_GAP) * 2f, BUTTON_WIDTH, BUTTON_HEIGHT);
				if (_Player.BetAvaible(chip))
					m_Buttons.Add(UIButton.Create(this, "chip_" + chip, rect, chip.ToDisplayCurrencyString(), UIRender.GetStyle("game_control_button"), () => _Player.CreateBet(chip)));
			}
			break;
		case BlackjackTableInfo.RoundType.Insurance:
			AddButton("BLACKJACK_INSURANCE_YES", _Player.InsuranceAvailable(), () => _Player.Insure(true));
			AddButton("BLACKJACK_INSURANCE_NO", _Player.InsuranceAvailable(), () => _Player.Insure(false));
			break;
		case BlackjackTableInfo.RoundType.Decisions:
			AddButton("BLACKJACK_HIT", (_Actions & BlackjackPlayerAction.Hit) != 0, _Player.Hit);
			AddButton("BLACKJACK_STAND", (_Actions & BlackjackPlayerAction.Stand) != 0, _Player.Stand);
			AddButton("BLACKJACK_DOUBLE", (_Actions & BlackjackPlayerAction.Double) != 0, _Player.DobleDown);
			AddButton("BLACKJACK_SPLIT", (_Actions & BlackjackPlayerAction.Split) != 0, _Player.Split);
			break;
		}
	}

	private void AddButton(string _TextKey, bool _Enabled, Action _Action)
	{
		if (!_Enabled)
			return;
		float x = RectInLCS.center.x - BUTTON_WIDTH * 2f - BUTTON_GAP * 1.5f + m_Buttons.Count * (BUTTON_WIDTH + BUTTON_GAP);
		Rect rect = new Rect(x, RectInLCS.yMax - BUTTON_HEIGHT - BUTTON_GAP, BUTTON_WIDTH, BUTTON_HEIGHT);
		m_Buttons.Add(UIButton.Create(this, _TextKey.ToLowerInvariant(), rect, Language.Get(_TextKey), UIRender.GetStyle("game_control_button"), _Action));
	}
}
