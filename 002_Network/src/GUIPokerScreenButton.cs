/*
 * Builds a poker panel button whose label, toggle, icon and optional control image are chosen by
 * ButtonType bit flags. Every public Create overload calls one private Create. That method builds
 * the button with a post-content callback that adds only the flagged child nodes, then stores the
 * click and toggle actions, adds a frame, and finally assigns CurrentType. Assigning CurrentType
 * runs SetState, which shows, hides or dims each child and turns the button's Condition on or off.
 * Clicks reach ButtonAction, which ignores Disabled buttons, flips and reports the toggle when the
 * Toggle bit is set, and otherwise calls the click action. Text, Toggled and TextColor return
 * defaults when their child node does not exist.
 */
using System;

using UnityEngine;

//This is Poker button with label, icon and control 
public class GUIPokerScreenButton : UIButton
{
	/// <summary>
	/// Flags combine, for example Text | Toggle = 0x05.
	/// </summary>
	public enum ButtonType : int
	{
		Text 		= 0x01,
		Icon 		= 0x02,
		Toggle		= 0x04,
		Disabled	= 0x08
	}

	/// <summary>
	/// Each assignment reapplies the visibility of every child.
	/// </summary>
	public ButtonType CurrentType
	{
		get { return m_CurrentType; } 
		set 
		{ 
			m_CurrentType = value; 
			SetState(value); 
		}
	}

	public override string Text
	{
		get { return ExtensionUINode.IsNotNULL(m_TextNode) ? m_TextNode.Text : string.Empty; }
		set
		{
			if (ExtensionUINode.IsNotNULL(m_TextNode))
				m_TextNode.Text = value;
		}
	}

	public bool Toggled
	{
		get { return ExtensionUINode.IsNotNULL(m_ToggleNode) ? m_ToggleNode.Toggled : false; }
		set
		{
			if (ExtensionUINode.IsNotNULL(m_ToggleNode))
				m_ToggleNode.Toggled = value;
		}
	}

	public override Color TextColor
	{
		get { return ExtensionUINode.IsNotNULL(m_TextNode)? m_TextNode.Color : Color.white; }
		set
		{
			if (ExtensionUINode.IsNotNULL(m_TextNode))
				m_TextNode.Color = value;
		}
	}


	// ------------------
	// Private Variables
	// ------------------
	private ButtonType	m_CurrentType;

	private UIImage		m_IconNode		= null;
	private UIToggle	m_ToggleNode	= null;
	private UILabel 	m_TextNode		= null;
	
	private UIImage		m_ControlImage	= null;

	/// <summary>
	/// The instant action serves plain clicks; the deferred action receives the new toggle state.
	/// </summary>
	private Action		m_InstantAction = null;
	private Action<bool> m_DeferedAction	= null;

	/// <summary>
	/// The style is chosen per access by AppConfig.IS_HD, so it follows the current value.
	/// </summary>
	private static UIStyle ButtonStyle { get { return UIRender.GetStyle(AppConfig.IS_HD ? "poker_panel_bg_hd" : "poker_panel_bg"); } }
	private static UIStyle FrameStyle {get {return UIRender.GetStyle(AppConfig.IS_HD ? "poker_panel_frame_hd" : "poker_panel_frame");}}

	/// <summary>
	/// CurrentType is assigned last, after the button and frame are built, so SetState acts on the
	/// child nodes that exist at that point.
	/// </summary>
	private static GUIPokerScreenButton Create(
		UINode			_Group
	,	string			_ID
	,	Rect			_Rect
	,	ButtonType		_Type
	,	Action			_OnClick
	,	Action<bool>	_OnToggle
	,	string			_text
	,	string			_toggleText
	,	UIStyle			_iconStyle
    , UIStyle _ControlImageStyle
	)
	{
		var control = UITools.CreateObject<GUIPokerScreenButton>( _Group, _ID );
		
		control.Create(
			_Rect
		,	null
		,	string.Empty
		,	( UINode node ) => { control.CreatePostContent(node, _Type, _OnToggle, _text, _toggleText, _iconStyle, _ControlImageStyle); }
		,	UIStyleStateType.Normal
		,	true
		,	ButtonStyle
		,	control.ButtonAction
		,	KeyCode.None
		,	UIButtonHoverModificator.DarkeningEffectForHoverImage
		);

		control.SetActions(_OnClick, _OnToggle);
		control.CreateFrame( FrameStyle);
		control.CurrentType = _Type;
		
		return control ;
	}
	
	public static GUIPokerScreenButton Create(
		UINode		_Group
	,	string		_ID
	,	Rect		_Rect
	,	Action		_OnClick
	,	string		_text
	)
	{
        return Create(_Group, _ID, _Rect, ButtonType.Text, _OnClick, null, _text, string.Empty, null, null);
	}

	public static GUIPokerScreenButton Create(
		UINode		_Group
	,	string		_ID
	,	Rect		_Rect
	,	Action		_OnClick
	,	string		_text
    , UIStyle _ControlImageStyle
	)
	{
        return Create(_Group, _ID, _Rect, ButtonType.Text, _OnClick, null, _text, string.Empty, null, _ControlImageStyle);
	}

	public static GUIPokerScreenButton Create(
		UINode		_Group
	,	string		_ID
	,	Rect		_Rect
	,	Action<bool>	_OnToggle
	,	string		_toggleText
	)
	{
		return Create(_Group, _ID, _Rect, ButtonType.Toggle, null, _OnToggle, string.Empty, _toggleText, null, null);
	}

	public static GUIPokerScreenButton Create(
		UINode		_Group
	,	string		_ID
	,	Rect		_Rect
	,	Action<bool>	_OnToggle
	,	string		_toggleText
	,	UIStyle		_ControlImageStyle
	)
	{
		return Create(_Group, _ID, _Rect, ButtonType.Toggle, null, _OnToggle, string.Empty, _toggleText, null, _ControlImageStyle);
	}

	public static GUIPokerScreenButton Create(
        UINode		_Group
        , string		_ID
        , Rect		_Rect
        , Action	_OnClick
        , UIStyle	_iconStyle
	)
	{
		return Create(_Group, _ID, _Rect, ButtonType.Icon, _OnClick, null, string.Empty, string.Empty, _iconStyle, null);
	}
	
    /// <summary>
    /// Because the Toggle bit is set, ButtonAction sends clicks to _OnToggle rather than _OnClick.
    /// </summary>
    public static GUIPokerScreenButton Create(
		UINode		_Group
	,	string		_ID
	,	Rect		_Rect
	,	Action		_OnClick
	,	Action<bool>_OnToggle
	,	string		_text
	,	string		_toggleText
	)
	{
        return Create(_Group, _ID, _Rect, ButtonType.Text | ButtonType.Toggle, _OnClick, _OnToggle, _text, _toggleText, null, null);
    }

    public static GUIPokerScreenButton Create(
		UINode		_Group
	,	string		_ID
	,	Rect		_Rect
	,	Action		_OnClick
	,	Action<bool>_OnToggle
	,	string		_text
	,	string		_toggleText
    ,   UIStyle _ControlImageStyle
	)
	{
        return Create(_Group, _ID, _Rect, ButtonType.Text | ButtonType.Toggle, _OnClick, _OnToggle, _text, _toggleText, null, _ControlImageStyle);
    }

    /// <summary>
    /// No action is stored, so a click does nothing.
    /// </summary>
    public static GUIPokerScreenButton Create(
		UINode _Group
		, string _ID
		, Rect _Rect
		, string _text
	)
	{
        return Create(_Group, _ID, _Rect, ButtonType.Text, null, null, _text, string.Empty, null, null);
	}

	public static GUIPokerScreenButton Create(
		UINode _Group
		, string _ID
		, Rect _Rect
		, string _text
        , UIStyle _ControlImageStyle
	)
	{
        return Create(_Group, _ID, _Rect, ButtonType.Text, null, null, _text, string.Empty, null, _ControlImageStyle);
	}

	/// <summary>
	/// Has no children; SetState sets Condition false, leaving only the background and frame.
	/// </summary>
	public static GUIPokerScreenButton Create(
		UINode _Group
	,	string _ID
	,	Rect _Rect
	)
	{
        return Create(_Group, _ID, _Rect, ButtonType.Disabled, null, null, string.Empty, string.Empty, null, null);
	}

    


	/// <summary>
	/// Each child fills the button's whole local rect; the control image keeps that rect but takes
	/// its sprite's width, and ShowButton positions it horizontally.
	/// </summary>
	private void CreatePostContent(UINode _group, ButtonType _Type, Action<bool>_OnToggle, string _text, string _toggleText, UIStyle _iconStyle, UIStyle _ControlImageStyle)
	{
		if((_Type & ButtonType.Icon) != 0)
			m_IconNode = UIImage.Create(this, "icon", RectInLCS, _iconStyle);

		if((_Type & ButtonType.Text) != 0)
			m_TextNode = UILabel.Create(this, "button", RectInLCS, _text, UIRender.GetStyle( AppConfig.IS_HD ? "poker_panel_button_hd" : "poker_panel_button" ) );

		var toggleOffsetRect = RectInLCS;

		if((_Type & ButtonType.Toggle) != 0)
			m_ToggleNode = UIToggle.Create(this, "toggle", toggleOffsetRect, false, _toggleText, UIRender.GetStyle( AppConfig.IS_HD ? "poker_panel_toggle_hd" : "poker_panel_toggle" ),  _OnToggle );
		
        if(_ControlImageStyle != null)
        {
            Rect controlImageRect = RectInLCS;
            controlImageRect.width = _ControlImageStyle.GetSpriteSize(UIStyleStateType.Normal).width;
            m_ControlImage = UIImage.Create(this, "control_image", controlImageRect, _ControlImageStyle);
        }
	}

	/// <summary>
	/// Shifts every child by the change in position and size. Example: previous (0,0,100,40) and
	/// new (10,0,120,40) move a child at (5,5,90,30) to (15,5,110,30).
	/// </summary>
	protected override void UpdateSizes(Rect _Prev, Rect _New)
	{
		var Childs = GetChilds();
		
		foreach ( var child in Childs )
		{
			child.Rect = new Rect(child.Rect.x - _Prev.x + _New.x, child.Rect.y - _Prev.y + _New.y, child.Rect.width - _Prev.width + _New.width, child.Rect.height - _Prev.height + _New.height);
		}
	}

	/// <summary>
	/// A disabled state keeps the node visible at half alpha. For a label, the control image is
	/// placed 1.5 image widths left of the text: with a bounding xMin of 40 and a width of 16, x =
	/// 16.
	/// </summary>
	private void ShowButton(UINode _node, bool enabled)
	{
		if (ExtensionUINode.IsNotNULL(_node))
		{
			_node.gameObject.SetActive(true);
			_node.Alpha = enabled ? 1.0f : 0.5f;

			var label = _node as UILabel;
			if (ExtensionUINode.IsNotNULL(label) && ExtensionUINode.IsNotNULL(m_ControlImage))
			{
				Rect i = m_ControlImage.Rect;
				i.x = label.Bounding.xMin - 1.5f * i.width;
				m_ControlImage.Rect = i;
			}
		}
	}

	private void HideButton(UINode _node)
	{
		if (ExtensionUINode.IsNotNULL(_node))
			_node.gameObject.SetActive(false);
	}
 
	/// <summary>
	/// Disabled does not hide the children; it dims them, hides the control image, sets Condition
	/// false and ends the hover look.
	/// </summary>
	private void SetState(ButtonType _type)
	{
		bool disabled = (_type & ButtonType.Disabled) != 0;


		if ((_type & ButtonType.Text) != 0)
			ShowButton(m_TextNode, !disabled);
		else
			HideButton(m_TextNode);

		if ((_type & ButtonType.Toggle) != 0)
			ShowButton(m_ToggleNode, !disabled);
		else
			HideButton(m_ToggleNode);

		if ((_type & ButtonType.Icon) != 0)
			ShowButton(m_IconNode, !disabled);
		else
			HideButton(m_IconNode);

		if (ExtensionUINode.IsNotNULL(m_ControlImage))
			m_ControlImage.gameObject.SetActive(!disabled);

		Condition = !disabled;

		if (disabled)
			AreaHoverEnded();
	}

	private void SetActions(Action _instant, Action<bool> _defered)
	{
		m_InstantAction = _instant;
		m_DeferedAction = _defered;
	}

	private void ButtonAction()
	{
		if ((CurrentType & ButtonType.Disabled) == 0)
		{
			if ((CurrentType & ButtonType.Toggle) != 0)
			{
				// The toggle is flipped through the Toggled property, which writes to the toggle
				// node, and the resulting value is passed on.
				m_DeferedAction( Toggled = !Toggled );
			}
			else
			{
				if (null != m_InstantAction)
					m_InstantAction();
			}
		}
	}

	/// <summary>
	/// Text takes precedence over Toggle; any other type yields an empty rect. Assumes the node for
	/// the flag was created.
	/// </summary>
	public Rect GetBoundingForType(ButtonType _Type)
	{
		if ((_Type & ButtonType.Text) != 0)
		{
			return m_TextNode.Bounding;
		}
		else if ((_Type & ButtonType.Toggle) != 0)
		{
			return m_ToggleNode.Bounding;
		}
		else
		{
			return new Rect(0.0f, 0.0f, 0.0f, 0.0f);
		}
	}
    /// <summary>
    /// The control image can be shown only while the button is not Disabled.
    /// </summary>
    public void ChangeControlImageState(bool _Enable)
    {
        if (ExtensionUINode.IsNotNULL(m_ControlImage))
            m_ControlImage.gameObject.SetActive(_Enable && (CurrentType & ButtonType.Disabled) == 0);
    }
}
