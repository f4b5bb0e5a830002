using System;
using UnityEngine;

/// <summary>
/// A pressable node: a background image of its style, optional content and a text on top. A
/// touch that goes down on the button and comes up on it runs its action; a touch held for a
/// while runs the deferred action instead. A draggable button gives up a touch that moves, so a
/// scrolling list around it can take the drag. The key code, if any, presses it from the keyboard.
/// </summary>
[UIPool.PoolType]
public class UIButton : UINode
{
	/// <summary>
	/// Seconds a touch is held before the deferred action runs.
	/// </summary>
	const float DEFERRED_DELAY = 0.5f;

	/// <summary>
	/// Distance, in interface units, a touch on a draggable button may move before it is taken as
	/// a drag.
	/// </summary>
	const float DRAG_THRESHOLD = 10f;

	const string CLICK_SOUND = "Click";

	private Action m_Action = null;
	private Action m_Deferred = null;
	private bool m_Condition = true;
	private bool m_Clickable = true;
	private bool m_Draggable = false;
	private bool m_CheckedEnabled = false;
	private KeyCode m_KeyCode = KeyCode.None;
	private UIButtonHoverModificator m_HoverModificator = null;
	private UIStyle m_Style = UIStyle.none;
	private UIStyleStateType m_State = UIStyleStateType.Normal;

	private UIImage m_Image = null;
	private UIText m_Label = null;
	private UIImage m_Frame = null;

	private bool m_Pressed = false;
	private bool m_Hovered = false;
	private bool m_DeferredDone = false;
	private float m_PressTime = 0f;
	private Vector2 m_PressPosition;

	public static UIButton Create(UINode _Group, string _ID, Rect _Rect, string _Text, UIStyle _Style, Action _Action = null, UIButtonHoverModificator _HoverModificator = null)
	{
		UIButton button = UITools.CreateObject<UIButton>(_Group, _ID);
		button.Create(_Rect, null, _Text, null, UIStyleStateType.Normal, true, _Style, _Action, KeyCode.None, _HoverModificator);
		return button;
	}

	public static UIButton Create(UINode _Group, string _ID, Rect _Rect, string _Text, bool _Condition, UIStyle _Style, Action _Action)
	{
		UIButton button = UITools.CreateObject<UIButton>(_Group, _ID);
		button.Create(_Rect, null, _Text, null, UIStyleStateType.Normal, _Condition, _Style, _Action, KeyCode.None, null);
		return button;
	}

	public static UIButton Create(UINode _Group, string _ID, Rect _Rect, string _Text, UIStyle _Style, UIStyleStateType _State, Action _Action, UIButtonHoverModificator _HoverModificator = null)
	{
		UIButton button = UITools.CreateObject<UIButton>(_Group, _ID);
		button.Create(_Rect, null, _Text, null, _State, true, _Style, _Action, KeyCode.None, _HoverModificator);
		return button;
	}

	/// <summary>
	/// clickable is the starting Condition; draggable lets a moving touch go to a scrolling parent;
	/// checkedEnabled makes the button answer hit queries (UINode.Check). parentStyle, if given, is
	/// drawn as a frame around the button.
	/// </summary>
	public static UIButton Create(UINode group, string name, Rect rect, bool clickable, bool draggable, bool checkedEnabled, string text, UIStyle style, Action action,
		UIButtonHoverModificator processing = null, UIStyle parentStyle = null)
	{
		return Create(group, name, rect, clickable, draggable, checkedEnabled, text, null, style, action, KeyCode.None, processing, parentStyle);
	}

	/// <summary>
	/// As above, also pressed by keyCode.
	/// </summary>
	public static UIButton Create(UINode group, string name, Rect rect, bool clickable, bool draggable, bool checkedEnabled, string text, UIStyle style, Action action,
		KeyCode keyCode, UIButtonHoverModificator processing = null, UIStyle parentStyle = null)
	{
		return Create(group, name, rect, clickable, draggable, checkedEnabled, text, null, style, action, keyCode, processing, parentStyle);
	}

	/// <summary>
	/// As above, with content (icons, labels) built by content on the button, between its
	/// background and its text.
	/// </summary>
	public static UIButton Create(UINode group, string name, Rect rect, bool clickable, bool draggable, bool checkedEnabled, string text, Action<UINode> content, UIStyle style, Action action,
		UIButtonHoverModificator processing = null, UIStyle parentStyle = null)
	{
		return Create(group, name, rect, clickable, draggable, checkedEnabled, text, content, style, action, KeyCode.None, processing, parentStyle);
	}

	private static UIButton Create(UINode _Group, string _ID, Rect _Rect, bool _Clickable, bool _Draggable, bool _CheckedEnabled, string _Text, Action<UINode> _Content, UIStyle _Style,
		Action _Action, KeyCode _KeyCode, UIButtonHoverModificator _HoverModificator, UIStyle _ParentStyle)
	{
		UIButton button = UITools.CreateObject<UIButton>(_Group, _ID);
		button.m_Draggable = _Draggable;
		button.m_CheckedEnabled = _CheckedEnabled;
		button.Create(_Rect, _Content, _Text, null, UIStyleStateType.Normal, _Clickable, _Style, _Action, _KeyCode, _HoverModificator);
		if (_ParentStyle != null)
			button.CreateFrame(_ParentStyle);
		return button;
	}

	/// <summary>
	/// Builds the background, then _PreContent, the text and _PostContent, each over the one
	/// before. Content builders get the button as their parent node.
	/// </summary>
	public void Create(Rect _Rect, Action<UINode> _PreContent, string _Text, Action<UINode> _PostContent, UIStyleStateType _State, bool _Condition, UIStyle _Style,
		Action _Action, KeyCode _KeyCode, UIButtonHoverModificator _HoverModificator)
	{
		base.Create(_Rect);
		m_Style = _Style ?? UIStyle.none;
		m_State = _State;
		m_Action = _Action;
		m_KeyCode = _KeyCode;
		m_HoverModificator = _HoverModificator;

		m_Image = UIImage.Create(this, "image", RectInLCS, _State, false, m_Style);
		if (_PreContent != null)
			_PreContent(this);
		if (!string.IsNullOrEmpty(_Text))
			CreateLabel(_Text);
		if (_PostContent != null)
			_PostContent(this);

		Condition = _Condition;
		InvalidateSupportEvents();
	}

	public virtual string Text
	{
		get { return m_Label.IsNotNULL() ? m_Label.Text : string.Empty; }
		set
		{
			if (m_Label.IsNotNULL())
				m_Label.Text = value;
			else if (!string.IsNullOrEmpty(value))
				CreateLabel(value);
		}
	}

	public virtual Color TextColor
	{
		get { return m_Label.IsNotNULL() ? m_Label.Color : Color.white; }
		set
		{
			if (m_Label.IsNotNULL())
				m_Label.Color = value;
		}
	}

	/// <summary>
	/// Whether the button can be pressed now; a button that cannot is drawn half transparent.
	/// </summary>
	public bool Condition
	{
		get { return m_Condition; }
		set
		{
			m_Condition = value;
			Alpha = value ? 1f : 0.5f;
			if (!value)
				AreaHoverEnded();
		}
	}

	public Action Action
	{
		get { return m_Action; }
		set { m_Action = value; }
	}

	/// <summary>
	/// Runs when a touch is held on the button; that touch then does not run Action.
	/// </summary>
	public Action Deferred
	{
		get { return m_Deferred; }
		set { m_Deferred = value; }
	}

	/// <summary>
	/// The state the background and text are drawn in when not hovered.
	/// </summary>
	public UIStyleStateType State
	{
		get { return m_State; }
		set
		{
			m_State = value;
			if (m_Image.IsNotNULL())
				m_Image.State = value;
			if (m_Label.IsNotNULL())
				m_Label.State = value;
			if (m_Hovered && m_HoverModificator != null)
				m_HoverModificator.Apply(this, true);
		}
	}

	/// <summary>
	/// The rect the text covers, or the whole button without a text.
	/// </summary>
	public Rect Bounding
	{
		get { return m_Label.IsNotNULL() ? m_Label.Bounding : RectInLCS; }
	}

	public UIImage Image
	{
		get { return m_Image; }
	}

	public UIText Label
	{
		get { return m_Label; }
	}

	public UIImage Frame
	{
		get { return m_Frame; }
	}

	public override UIEventType SupportEvents
	{
		get
		{
			UIEventType events = base.SupportEvents | UIEventType.TouchDown | UIEventType.TouchUp | UIEventType.TouchMove;
			if (m_KeyCode != KeyCode.None)
				events |= UIEventType.Input;
			return events;
		}
	}

	public void SetState(bool _Enabled)
	{
		Condition = _Enabled;
	}

	/// <summary>
	/// Shows the hover effect as if the button were pressed.
	/// </summary>
	public void AreaHovered()
	{
		if (m_Hovered)
			return;
		m_Hovered = true;
		if (m_HoverModificator != null)
			m_HoverModificator.Apply(this, true);
	}

	public void AreaHoverEnded()
	{
		if (!m_Hovered)
			return;
		m_Hovered = false;
		if (m_HoverModificator != null)
			m_HoverModificator.Apply(this, false);
	}

	/// <summary>
	/// The click sound; silent while no sound manager runs.
	/// </summary>
	public void PlaySound()
	{
		if (SoundManager.instance != null)
			SoundManager.instance.PlaySfx2D(CLICK_SOUND);
	}

	/// <summary>
	/// A frame of _Style around the button, its padding outside the button's rect.
	/// </summary>
	public void CreateFrame(UIStyle _Style)
	{
		if (m_Frame.IsNotNULL())
			m_Frame.Remove();
		m_Frame = UIImage.Create(this, "frame", _Style.AddPaddingToRect(RectInLCS), UIStyleStateType.Normal, true, _Style);
	}

	/// <summary>
	/// The button handles a touch before its children, so its own background never takes it.
	/// </summary>
	public override void OnProcessEvent(UIEvent _Event)
	{
		Vector2 point = _Event.GetLocalPosition(transform);
		bool inside = TouchOffset.Add(RectInLCS).Contains(point);

		switch (_Event.ClearType)
		{
			case UIEventType.TouchDown:
				if (inside && m_Condition)
				{
					if (_Event.IsCheck)
					{
						if (m_CheckedEnabled)
						{
							SetHotControl();
							UseEvent(_Event);
						}
					}
					else
					{
						SetHotControlAndFocusControl();
						m_Pressed = true;
						m_DeferredDone = false;
						m_PressTime = Time.time;
						m_PressPosition = _Event.Position;
						AreaHovered();
						UseEvent(_Event);
					}
				}
				break;

			case UIEventType.TouchMove:
				if (m_Pressed && UIRender.HotControl == UniqueID)
				{
					if (m_Draggable && Vector2.Distance(m_PressPosition, _Event.Position) > DRAG_THRESHOLD)
					{
						// The touch became a drag: it is released here and left for the parents.
						CancelPress();
					}
					else if (inside)
					{
						AreaHovered();
					}
					else
					{
						AreaHoverEnded();
					}
				}
				break;

			case UIEventType.TouchUp:
				if (m_Pressed && UIRender.HotControl == UniqueID)
				{
					bool click = inside && m_Condition && !m_DeferredDone;
					CancelPress();
					UseEvent(_Event);
					if (click)
						Click();
				}
				break;

			case UIEventType.Input:
				if (m_KeyCode != KeyCode.None && _Event.KeyCode == m_KeyCode && m_Condition && IsActiveSelf)
				{
					UseEvent(_Event);
					Click();
				}
				break;
		}

		if (_Event.Type != UIEventType.Used)
			base.OnProcessEvent(_Event);
	}

	protected override void UpdateSizes(Rect _Prev, Rect _New)
	{
		base.UpdateSizes(_Prev, _New);
		if (m_Image.IsNotNULL())
			m_Image.Rect = RectInLCS;
		if (m_Label.IsNotNULL())
			m_Label.Rect = RectInLCS;
		if (m_Frame.IsNotNULL() && m_Frame.Style != null)
			m_Frame.Rect = m_Frame.Style.AddPaddingToRect(RectInLCS);
	}

	protected override void DoDisable()
	{
		base.DoDisable();
		if (m_Pressed)
			CancelPress();
	}

	/// <summary>
	/// A touch held past the delay runs the deferred action once.
	/// </summary>
	private void Update()
	{
		if (m_Pressed && !m_DeferredDone && m_Deferred != null && Time.time - m_PressTime >= DEFERRED_DELAY)
		{
			m_DeferredDone = true;
			m_Deferred();
		}
	}

	private void CancelPress()
	{
		m_Pressed = false;
		if (UIRender.HotControl == UniqueID)
			UIRender.HotControl = 0;
		AreaHoverEnded();
	}

	private void Click()
	{
		PlaySound();
		if (m_Action != null)
			m_Action();
	}

	private void CreateLabel(string _Text)
	{
		m_Label = UIText.Create(this, "text", RectInLCS, _Text, m_Style);
		m_Label.State = m_State;
	}
}
