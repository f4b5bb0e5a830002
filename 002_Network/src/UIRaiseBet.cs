using System;
using UnityEngine;

/// <summary>
/// The raise control over the raise button: a vertical slider from the minimum to the maximum
/// bet with the chosen value, an all-in button above it and a confirm button. Confirming calls
/// the raise action with RoundedAmount; hiding calls the hide action. In the Fast state a
/// release on the raise button confirms at once.
/// </summary>
public class UIRaiseBet : UINode
{
	public enum State
	{
		Normal,
		Fast
	}

	/// <summary>Height added above the control for the all-in button.</summary>
	public static float AllinButtonExtension
	{
		get { return 40f; }
	}

	private const float BUTTON_HEIGHT = 40f;

	private Action<double> m_Raise;
	private Action m_Hide;
	private UIButton m_RaiseButton;
	private UISlider m_Slider;
	private UIText m_ValueText;
	private double m_Min;
	private double m_Max;
	private double m_Value;
	private bool m_MaxIsAllMoney;

	public State CurrentState { get; set; }

	/// <summary>The chosen value rounded to whole minimum bets, within min and max.</summary>
	public double RoundedAmount
	{
		get
		{
			if (m_MaxIsAllMoney && m_Value >= m_Max)
				return m_Max;
			double step = m_Min > 0 ? m_Min : 1;
			double rounded = Math.Round(m_Value / step) * step;
			return Math.Max(m_Min, Math.Min(m_Max, rounded));
		}
	}

	/// <summary>Language key of the value label's format.</summary>
	protected virtual string RaiseValueKey
	{
		get { return "CONTROL_RAISE_VALUE"; }
	}

	/// <summary>Language key of the confirm button.</summary>
	protected virtual string InitialRaiseButtonLanguageKey
	{
		get { return "CONTROL_RAISE"; }
	}

	/// <summary>The maximum is shown under the all-in button.</summary>
	protected virtual bool ShowMaxTransfer
	{
		get { return false; }
	}

	protected virtual bool ConfirmButtonUpperCase
	{
		get { return false; }
	}

	/// <summary>Where the minimum value is shown.</summary>
	protected virtual Rect MinValueRect
	{
		get { return new Rect(0f, RectInLCS.height - BUTTON_HEIGHT, RectInLCS.width, BUTTON_HEIGHT); }
	}

	public static UIRaiseBet Create(UINode _Group, string _ID, Rect _Rect, Action<double> _Raise, Action _Hide, UIButton _RaiseButton)
	{
		// The phone layout of blackjack has its own labels, as the chat tells HD and SD apart (UIDialogChat).
		UIRaiseBet raise = AppConfig.GAME_ID == GameID.BLACKJACK && !AppConfig.IS_HD ? UITools.CreateObject<UIRaiseBetSDBlackjack>(_Group, _ID) : UITools.CreateObject<UIRaiseBet>(_Group, _ID);
		raise.Create(_Rect, _Raise, _Hide, _RaiseButton);
		return raise;
	}

	public void Create(Rect _Rect, Action<double> _Raise, Action _Hide, UIButton _RaiseButton)
	{
		base.Create(_Rect);
		m_Raise = _Raise;
		m_Hide = _Hide;
		m_RaiseButton = _RaiseButton;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Opens the control for a bet from _Min to _Max starting at _Default; _MaxIsAllMoney makes
	/// the maximum exact (all in).
	/// </summary>
	public void Show(double _Min, double _Max, double _Default, bool _MaxIsAllMoney)
	{
		m_Min = _Min;
		m_Max = _Max;
		m_Value = Math.Max(_Min, Math.Min(_Max, _Default));
		m_MaxIsAllMoney = _MaxIsAllMoney;
		CurrentState = State.Normal;
		RemoveAllNodes();
		gameObject.SetActive(true);

		Rect rect = RectInLCS;
		string confirm = Language.Get(InitialRaiseButtonLanguageKey);
		UIButton.Create(this, "allin", new Rect(rect.x, rect.y, rect.width, BUTTON_HEIGHT), Language.Get("CONTROL_ALL_IN"), UIRender.GetStyle("raise_allin_button"), () => Confirm(m_Max));
		if (ShowMaxTransfer)
			UIText.Create(this, "max", new Rect(rect.x, rect.y + BUTTON_HEIGHT, rect.width, BUTTON_HEIGHT), _Max.ToDisplayCurrencyString(), UIRender.GetStyle("raise_value"));
		m_ValueText = UIText.Create(this, "value", new Rect(rect.x, rect.y + BUTTON_HEIGHT * 2f, rect.width, BUTTON_HEIGHT), string.Empty, UIRender.GetStyle("raise_value"));
		m_Slider = UISlider.Create(this, "slider", new Rect(rect.x, rect.y + BUTTON_HEIGHT * 3f, rect.width, rect.height - BUTTON_HEIGHT * 5f),
			m_Value, _Min, _Max, UIRender.GetStyle("raise_slider"), UIRender.GetStyle("raise_slider_thumb"), OnValueChanged, SliderLayout.Vertical);
		UIText.Create(this, "min", MinValueRect, _Min.ToDisplayCurrencyString(), UIRender.GetStyle("raise_value"));
		UIButton.Create(this, "confirm", new Rect(rect.x, rect.yMax - BUTTON_HEIGHT, rect.width, BUTTON_HEIGHT),
			ConfirmButtonUpperCase ? confirm.ToUpperInvariant() : confirm, UIRender.GetStyle("raise_confirm_button"), () => Confirm(RoundedAmount));
		OnValueChanged(m_Value);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
		if (m_Hide != null)
			m_Hide();
	}

	private void OnValueChanged(double _Value)
	{
		m_Value = _Value;
		if (m_ValueText.IsNotNULL())
			m_ValueText.Text = string.Format(Language.Get(RaiseValueKey), RoundedAmount.ToDisplayCurrencyString());
	}

	private void Confirm(double _Amount)
	{
		if (m_Raise != null)
			m_Raise(_Amount);
		Hide();
	}
}
