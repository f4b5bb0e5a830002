using System;
using UnityEngine;
using ButtonType = GUIBlackjackControlBarAnimatorHD.ButtonType;

/// <summary>
/// The blackjack table's control bar, laid out by GUIBlackjackControlBarAnimatorHD: the chat
/// button, the menu (leave the table), the four control buttons of the round (bets: clear or
/// double bet, repeat, the raise slider, deal, with a row of the table's chips above; insurance
/// yes/no; hit, stand, double and split), and, while the local player waits, the auto split,
/// insurance and bet toggles (PlayerManualBlackjack.SetDeferredAction). Buttons show only for
/// the actions the server allows (UpdateActions). The raise button opens the bet slider on
/// press; its release bets the slider's amount, from the minimum bet to the maximum.
/// </summary>
public class GUIBlackjackControlBar : GUIControlBarWithRaiseBase
{
	private const float CHIP_HEIGHT = 60f;
	private const float TUTORIAL_TIME = 4f;
	private static readonly BlackjackDeferedAction[] TOGGLED = { BlackjackDeferedAction.Split, BlackjackDeferedAction.Insurance, BlackjackDeferedAction.Repeat };

	private Blackjack m_Table;
	private PlayerManualBlackjack m_Player;
	private readonly UINode[] m_Slots = new UINode[4];
	private UINode m_Chips;
	private UINode m_Deferred;
	private UIButton m_Leave;
	private UIToggle[] m_Toggles;
	private bool m_Clear;

	public GUIBlackjackControlBarAnimatorHD Animator { get; private set; }
	public BlackjackPlayerAction Actions { get; private set; }
	public BlackjackTableInfo.RoundType Round { get; private set; }

	public static GUIBlackjackControlBar Instantiate(Blackjack _Table)
	{
		GUIBlackjackControlBar bar = UITools.CreateObject<GUIBlackjackControlBar>(_Table, "ControlBar");
		bar.m_Table = _Table;
		bar.Create(UICamera.viewPort);
		return bar;
	}

	public override void Create(Rect _Rect)
	{
		base.Create(_Rect);
		Animator = GUIBlackjackControlBarAnimatorHD.Instantiate(this);
		Animator.ChangedMode(BlackjackScreenMode.LeftChat, true);
		// HD opens the chat over the bar (OpenChatRect) once the bar has made room for it.
		Animator.ChatOpened += () =>
		{
			m_Table.OpenChat(string.Empty);
			Animator.ChangedMode(BlackjackScreenMode.LeftChat);
		};
		UIStyle style = UIRender.GetStyle("game_control_button");

		UINode chat = Slot(this, ButtonType.Chat);
		UIButton.Create(chat, "blackjack_chat", chat.RectInLCS, Language.Get("CHAT_PLACEHOLDER"), style, () =>
		{
			if (AppConfig.IS_HD)
				Animator.ChangedMode(BlackjackScreenMode.OpenChat);
			else
				m_Table.OpenChat(string.Empty);
		});

		UINode menu = Slot(this, ButtonType.MenuButtons);
		Rect row = new Rect(0f, 0f, menu.RectInLCS.width, GUIBlackjackControlBarAnimatorHD.ControlButtonRect.height);
		UIButton.Create(menu, "blackjack_menu", row, Language.Get("BLACKJACK_MENU"), style, () => m_Leave.gameObject.SetActive(!m_Leave.IsActiveSelf));
		row.y += row.height;
		m_Leave = UIButton.Create(menu, "blackjack_leave", row, Language.Get("BLACKJACK_LEAVE"), style, () => m_Table.QuitToMenu(true, true));
		m_Leave.gameObject.SetActive(false);

		m_Chips = UINode.Create(this, "chips", RectInLCS);
		for (int i = 0; i < m_Slots.Length; i++)
			m_Slots[i] = Slot(this, ButtonType.ControlButton1 + i);
		CreateScreenButtons();
		Animator.AddControl(ButtonType.RaiseControl, RaiseMovingNode);
		RaiseMovingNode.gameObject.SetActive(false);

		m_Deferred = Slot(this, ButtonType.DeferedActionsButtons);
		m_Toggles = new UIToggle[] {
			Toggle(ButtonType.AutoSplitToggle, "BLACKJACK_AUTO_SPLIT", TOGGLED[0]),
			Toggle(ButtonType.AutoInsuranceToggle, "BLACKJACK_AUTO_INSURANCE", TOGGLED[1]),
			Toggle(ButtonType.AutoBetToggle, "BLACKJACK_AUTO_BET", TOGGLED[2]) };
		m_Deferred.gameObject.SetActive(false);
	}

	/// <summary>
	/// Rebuilds the buttons for _Round with _Actions of _Player; RoundType.None hides them and
	/// shows the auto toggles while the player is seated.
	/// </summary>
	public void UpdateActions(BlackjackPlayerAction _Actions, PlayerManualBlackjack _Player, BlackjackTableInfo.RoundType _Round)
	{
		m_Player = _Player;
		Actions = _Actions;
		Round = _Round;
		m_Chips.RemoveAllNodes();
		foreach (UINode slot in m_Slots)
			slot.RemoveAllNodes();

		switch (_Round)
		{
		case BlackjackTableInfo.RoundType.Bets:
			m_Clear = AddButton(0, "BLACKJACK_CLEAR", string.Empty, _Player.RemoveAllAvaible(), _Player.RemoveAll);
			if (!m_Clear)
				AddButton(0, "BLACKJACK_DOUBLE_BET", _Player.DoubleBetValue(), _Player.DoubleBetAvaible(), _Player.DoubleBet);
			AddButton(1, "BLACKJACK_REPEAT", _Player.RepeatValue(), _Player.RepeatBetAvaible(), _Player.RepeatBet);
			AddButton(3, "BLACKJACK_DEAL", string.Empty, _Player.DealAvaible(), _Player.Deal);
			// A row of the table's chips above: a tap puts one more such chip on the hand.
			long[] chips = m_Table.ChipCategories();
			Rect panel = Animator.GetRectForCurrentMode(ButtonType.DeferedActionsButtons);
			float width = panel.width / Mathf.Max(1, chips.Length);
			for (int i = 0; i < chips.Length; i++)
			{
				double chip = chips[i];
				Rect rect = new Rect(panel.x + width * i, GUIBlackjackControlBarAnimatorHD.ControlBarOffsetY - CHIP_HEIGHT, width, CHIP_HEIGHT);
				if (_Player.BetAvaible(chip))
					UIButton.Create(m_Chips, "chip_" + chip, rect, chip.ToDisplayCurrencyString(), UIRender.GetStyle("game_control_button"), () => _Player.CreateBet(chip));
			}
			break;
		case BlackjackTableInfo.RoundType.Insurance:
			AddButton(0, "BLACKJACK_INSURANCE_YES", _Player.InsuranceValue(), _Player.InsuranceAvailable(), () => _Player.Insure(true));
			AddButton(1, "BLACKJACK_INSURANCE_NO", string.Empty, _Player.InsuranceAvailable(), () => _Player.Insure(false));
			break;
		case BlackjackTableInfo.RoundType.Decisions:
			AddButton(0, "BLACKJACK_HIT", string.Empty, (_Actions & BlackjackPlayerAction.Hit) != 0, _Player.Hit);
			AddButton(1, "BLACKJACK_STAND", string.Empty, (_Actions & BlackjackPlayerAction.Stand) != 0, _Player.Stand);
			AddButton(2, "BLACKJACK_DOUBLE", _Player.DoubleDownValue(), (_Actions & BlackjackPlayerAction.Double) != 0, _Player.DobleDown);
			AddButton(3, "BLACKJACK_SPLIT", _Player.SplitValue(), (_Actions & BlackjackPlayerAction.Split) != 0, _Player.Split);
			break;
		}

		bool raise = RaiseButtonIsActive();
		if (!raise && RaiseControlSlider.IsActiveSelf)
			HideRaiseControl();
		RaiseMovingNode.gameObject.SetActive(raise);
		m_Deferred.gameObject.SetActive(_Round == BlackjackTableInfo.RoundType.None && !_Player.Leave);
		for (int i = 0; i < m_Toggles.Length; i++)
			m_Toggles[i].Toggled = (_Player.DeferredAction & TOGGLED[i]) != 0;
	}

	/// <summary>
	/// Clear is offered only once the hand's chips have landed (RemoveAllAvaible), which no round
	/// or action change tells: the bets' buttons are rebuilt when that changes.
	/// </summary>
	private void Update()
	{
		if (Round == BlackjackTableInfo.RoundType.Bets && m_Player != null && m_Player.RemoveAllAvaible() != m_Clear)
			UpdateActions(Actions, m_Player, Round);
	}

	#region GUIControlBarWithRaiseBase

	public override Rect RaiseControlRect
	{
		get
		{
			Rect button = RaiseRect;
			UISize size = GUIBlackjackControlBarAnimatorHD.RaiseControlSize;
			return new Rect(button.x + 0.5f * (button.width - size.width), button.y - size.height, size.width, size.height);
		}
	}

	protected override Rect RaiseRect
	{
		get { return Animator.GetRectForCurrentMode(ButtonType.ControlButton3); }
	}

	public override UINode RaiseButtonNode
	{
		get { return this; }
	}

	protected override double Min
	{
		get { return m_Player.MinBetValue(); }
	}

	protected override double Max
	{
		get { return m_Player.MaxBetValue(); }
	}

	protected override UIButton CreateCustomRaiseButton(Rect _ButtonRect, UINode _Node)
	{
		return UIButton.Create(_Node, "blackjack_raise", _ButtonRect, Language.Get("BLACKJACK_CONTROL_RAISE_BET"), UIRender.GetStyle("game_control_button"));
	}

	protected override bool RaiseButtonIsActive()
	{
		return m_Player != null && !m_Player.Leave && Round == BlackjackTableInfo.RoundType.Bets && m_Player.MinBetValue() > 0;
	}

	protected override void RaiseOrBet(double _Amount)
	{
		base.RaiseOrBet(_Amount);
		if (RaiseButtonIsActive())
			m_Player.ConfirmBet(_Amount);
	}

	protected override void TimeoutForTutorial()
	{
		Invoke("KillTutorial", TUTORIAL_TIME);
	}

	#endregion

	private void KillTutorial()
	{
		UIRaiseTutorial.KillTutorial();
	}

	/// <summary>
	/// A node the animator moves as _Type; its children are placed relative to its corner.
	/// </summary>
	private UINode Slot(UINode _Parent, ButtonType _Type)
	{
		Rect rect = Animator.GetRectForCurrentMode(_Type);
		UINode slot = UINode.Create(_Parent, _Type.ToString(), new Rect(0f, 0f, rect.width, rect.height));
		slot.Rect = rect;
		Animator.AddControl(_Type, slot);
		return slot;
	}

	private bool AddButton(int _Slot, string _TextKey, string _Value, bool _Enabled, Action _Action)
	{
		if (_Enabled)
		{
			string text = string.IsNullOrEmpty(_Value) ? Language.Get(_TextKey) : Language.Get(_TextKey) + " " + _Value;
			UIButton.Create(m_Slots[_Slot], _TextKey.ToLowerInvariant(), m_Slots[_Slot].RectInLCS, text, UIRender.GetStyle("game_control_button"), _Action);
		}
		return _Enabled;
	}

	private UIToggle Toggle(ButtonType _Type, string _TextKey, BlackjackDeferedAction _Action)
	{
		UIToggle toggle = UIToggle.Create(m_Deferred, _TextKey.ToLowerInvariant(), Animator.GetRectForCurrentMode(_Type), false, Language.Get(_TextKey), UIRender.GetStyle("settings_toggle"), _On =>
		{
			if (m_Player != null)
				m_Player.SetDeferredAction(_On ? m_Player.DeferredAction | _Action : m_Player.DeferredAction & ~_Action);
		});
		Animator.AddControl(_Type, toggle);
		return toggle;
	}
}
