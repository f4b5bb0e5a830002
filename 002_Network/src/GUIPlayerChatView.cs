/*
 * Shows a chat balloon beside one seated player and displays only that player's messages. When a
 * message arrives, BuildMessage shortens it to three rows within 350 units, sizes the balloon, and
 * derives the arrow offset and window rectangle from the BaloonStyle that GetStyle picks. Each
 * frame, Update moves the view over the player's seat rectangle, or shifts it offscreen when there
 * is none. Every style property calls GetStyle again, so sprites, reply-button side and layout all
 * follow the same seat-based choice.
 */
using UnityEngine;

public class GUIPlayerChatView : GUIChatView
{

	public enum PlayerChatViewOrientation
	{
		ArrowOnTop = 0,
		ArrowOnBottom
	}

	public enum BaloonAlign
	{
		CENTER = 0,
		LEFT,
		RIGHT,
	}

	/// <summary>
	/// Immutable pair of horizontal alignment and arrow side; GetStyle builds a new one on every
	/// call.
	/// </summary>
	public class BaloonStyle
	{
		public BaloonStyle(BaloonAlign _Align, PlayerChatViewOrientation _Valign)
		{
            Align = _Align;
            Valign = _Valign;
		}
		public BaloonAlign Align { get; private set; }
		public PlayerChatViewOrientation Valign { get; private set; }
	}

	private PlayerBase m_Player = null;

	private float m_MaxWidth = 0;
	private PlayerChatViewOrientation m_DefaultValign = PlayerChatViewOrientation.ArrowOnTop;

	/// <summary>
	/// Applied in Update whenever the table reports no rectangle for the player.
	/// </summary>
	static private Vector2 OFFSCREEN_OFFSET = new Vector2(-1000, -1000);
	static private int ROW_COUNT = 3;

	/// <summary>
	/// Create must run before use, because the style and position logic read the table and player
	/// it stores.
	/// </summary>
	static public GUIPlayerChatView Instantiate(UINode _Group, Table _Table, PlayerBase _Player, PlayerChatViewOrientation _Orientation = PlayerChatViewOrientation.ArrowOnTop)
	{
		GUIPlayerChatView inst = UITools.CreateObject<GUIPlayerChatView>(_Group, "PlayerChatView");
		inst.Create(_Table, _Player, _Orientation);
		return inst;
	}

	protected override UIStyle RightStyle
	{
		get
		{
			BaloonStyle baloonStyle = GetStyle();
			if(baloonStyle.Valign == PlayerChatViewOrientation.ArrowOnTop)
				return UIRender.GetStyle("game_chat_message_right_top_bg");
			return UIRender.GetStyle("game_chat_message_right_bot_bg");
		}
	}

	protected override UIStyle LeftStyle
	{
		get
		{
			BaloonStyle baloonStyle = GetStyle();
			if(baloonStyle.Valign == PlayerChatViewOrientation.ArrowOnTop)
				return UIRender.GetStyle("game_chat_message_left_top_bg");
			return UIRender.GetStyle("game_chat_message_left_bot_bg");
		}
	}
	protected override UIStyle DividerStyle
	{
		get
		{
			BaloonStyle baloonStyle = GetStyle();
			return(baloonStyle.Valign == PlayerChatViewOrientation.ArrowOnTop) ? UIRender.GetStyle("game_chat_divider_top") : UIRender.GetStyle("game_chat_divider_bot");
		}
	}
	protected override UIStyle ReplyButtonStyle
	{
		get
		{
			BaloonStyle baloonStyle = GetStyle();
			// The name is built from both axes, so ArrowOnBottom with LEFT gives
			// "game_chat_reply_button_bot_left"; CENTER and RIGHT both get the "_right" suffix.
			string styleName = (baloonStyle.Valign == PlayerChatViewOrientation.ArrowOnTop)? "game_chat_reply_button_top" : "game_chat_reply_button_bot";
			if(baloonStyle.Align == BaloonAlign.LEFT) 
				styleName += "_left";
			else
				styleName += "_right";
			return UIRender.GetStyle(styleName);
		}
	}

	protected override bool LeftReplyButton
	{
		get
		{
			BaloonStyle baloonStyle = GetStyle();
			return baloonStyle.Align == BaloonAlign.LEFT;
		}
	}

	public void Create(Table _Table, PlayerBase _Player, PlayerChatViewOrientation _Orientation)
	{
		base.Create(_Table);
		m_Player = _Player;
		m_DefaultValign = _Orientation;
	}

	/// <summary>
	/// The balloon shows its own player's messages only.
	/// </summary>
	protected override bool Accepts(ChatText _Text)
	{
		return m_Player != null && _Text.PlayerID == m_Player.Info.ID;
	}

	protected override void Update()
	{
		base.Update();
		if(m_Table.IsNotNULL() && Active)
		{
			Rect rectForPlayer = new Rect();
			if(m_Table.IsNotNULL() && m_Table.GetRectForPlayer(m_Player, ref rectForPlayer))
			{
				// Centers the m_MaxWidth-wide area on the seat rectangle, in world units scaled by
				// lossyScale: with x 100, width 150, max width 350, scale 1 and WindowRect.x 0,
				// pos.x = 100 - (350 - 150) * 0.5 = 0.
				float localScale = transform.lossyScale.x;
				Vector3 pos = transform.position;
				pos.x = rectForPlayer.x - (m_MaxWidth * localScale - rectForPlayer.width) * 0.5f + WindowRect.x * localScale;
				pos.y = rectForPlayer.y + (15.0f + WindowRect.y) * transform.lossyScale.y;
				transform.position = pos;
			}
			else
			{
				// Only Offset changes here; the transform keeps its last position.
				Offset = OFFSCREEN_OFFSET;
			}
		}
	}

	protected override void BuildMessage()
	{
		// Update also reads this width, so it stays 0 until the first message is built.
		m_MaxWidth = 350.0f;
		BaloonStyle baloonStyle = GetStyle();

		m_Message = Utility.ShortenString(m_ChatText.Text, ROW_COUNT, m_MaxWidth, GetTextStyle(m_ChatText.Text));
		// The size must be known first, because both the arrow offset and the rectangle are
		// derived from it.
		Vector2 size = CalcBaloonSize(m_Message, m_MaxWidth);
		ArrowOffset = GetArrowOffset(baloonStyle, size);
		WindowRect = GetMessageRect(baloonStyle, size);

		SoundManager.instance.PlaySfx2D("MsgIn");

		base.BuildMessage();
	}

	protected override UIStyle GetTextStyle(string _Text)
	{
		BaloonStyle baloonStyle = GetStyle();
		UIStyle result = (baloonStyle.Valign == PlayerChatViewOrientation.ArrowOnTop) ? UIRender.GetStyle("game_chat_player_text_top") : UIRender.GetStyle("game_chat_player_text_bot");
		UIStyle newResult = new UIStyle(result);
		// Texts that are a fast emoji symbol get font size 58 on the new style; every other text
		// keeps the base size.
		if(UIFastButtonsPanel.IsFastEmojiSymbol(_Text))
		{
			newResult.FontSize = 58;
		}
		return newResult;
	}

	private float GetArrowOffset(BaloonStyle _Style, Vector2 _MsgSize)
	{
		float K_BALONE_OFFSET = -12.0f;
		// The arrow offset for a 200-wide balloon is 100 - 12 = 88 for CENTER and 88 - 100 = -12
		// for RIGHT; LEFT gives 188 minus the right sprite's width less 12.
		float centerOffset = Mathf.Round(_MsgSize.x * 0.5f) + K_BALONE_OFFSET;
		float arrowWidth = RightStyle.GetSpriteSize(UIStyleStateType.Normal).width + K_BALONE_OFFSET;
		switch(_Style.Align)
		{
		case BaloonAlign.CENTER:
			return centerOffset;
		case BaloonAlign.LEFT:
			return centerOffset + _MsgSize.x * 0.5f - arrowWidth;
		case BaloonAlign.RIGHT:
			return centerOffset - _MsgSize.x * 0.5f;
		}
		return 0.0f;
	}

	private Rect GetMessageRect(BaloonStyle _Style, Vector2 _MsgSize)
	{
		float K_SCALE = 1.0f;
		float K_MSG_OFFSET_X = -12.0f;

		float x = 0;
		// With max width 350 and message width 200, the center offset is 75, which CENTER uses as
		// x directly. K_SCALE is 1, so t is 5 and b is 7.
		float centerOffset = Mathf.Round((m_MaxWidth - _MsgSize.x) * 0.5f);
		float arrowWidth = (_Style.Valign != PlayerChatViewOrientation.ArrowOnBottom) ? LeftStyle.GetSpriteSize(UIStyleStateType.Normal).width : RightStyle.GetSpriteSize(UIStyleStateType.Normal).width;
		switch(_Style.Align)
		{
		case BaloonAlign.CENTER:
			x = centerOffset;
			break;
		case BaloonAlign.LEFT:
			x = centerOffset - (_MsgSize.x - K_SCALE * GUIPlayerViewPortrait.DEFAULT_WIDTH) * 0.5f - K_MSG_OFFSET_X;
			break;
		case BaloonAlign.RIGHT:
			x = centerOffset + (_MsgSize.x - K_SCALE * GUIPlayerViewPortrait.DEFAULT_WIDTH) * 0.5f - arrowWidth;
			break;
		}
		if(_Style.Valign == PlayerChatViewOrientation.ArrowOnTop)
		{
			float t = Mathf.Approximately(K_SCALE, 1.0f) ? 5 : 0;
			return new Rect(x, t, _MsgSize.x, _MsgSize.y);
		}
		float b = Mathf.Approximately(K_SCALE, 1.0f) ? 7 : 8;
		// With the arrow on the bottom, the rectangle sits at a negative y equal to its height
		// plus 7.
		return new Rect(x, -_MsgSize.y - b, _MsgSize.x, _MsgSize.y);
	}

	private BaloonStyle GetStyle()
	{
		// On a Blackjack table, the layout depends on this player's seat relative to the local
		// account's seat. The account's own balloon, or one with no player, is centered with a
		// bottom arrow.
		if(m_Table is Blackjack)
		{
			if(m_Player != null && !m_Player.Info.IsAccount)
			{
				PlayerBlackjack p = m_Table.GetPlayerByID(Account.instance.ID) as PlayerBlackjack;
				// When the account has no player at the table, seat 0 aligns left, seat 1 centers,
				// and any other seat aligns right, all with a bottom arrow.
				if(p == null)
				{
					if(m_Player.PlaceIndex == 0)
						return new BaloonStyle(BaloonAlign.LEFT, PlayerChatViewOrientation.ArrowOnBottom);
					if(m_Player.PlaceIndex == 1)
						return new BaloonStyle(BaloonAlign.CENTER, PlayerChatViewOrientation.ArrowOnBottom);
					return new BaloonStyle(BaloonAlign.RIGHT, PlayerChatViewOrientation.ArrowOnBottom);
				}
				if(p.PlaceIndex == 0)
				{
					if(m_Player.PlaceIndex == 1)
						return new BaloonStyle(BaloonAlign.RIGHT, PlayerChatViewOrientation.ArrowOnBottom);
					return new BaloonStyle(BaloonAlign.RIGHT, PlayerChatViewOrientation.ArrowOnTop);
				}
				if(p.PlaceIndex == 1)
				{
					if(m_Player.PlaceIndex == 0)
						return new BaloonStyle(BaloonAlign.LEFT, PlayerChatViewOrientation.ArrowOnBottom);
					return new BaloonStyle(BaloonAlign.RIGHT, PlayerChatViewOrientation.ArrowOnBottom);
				}
				if(m_Player.PlaceIndex == 0)
					return new BaloonStyle(BaloonAlign.LEFT, PlayerChatViewOrientation.ArrowOnTop);
				return new BaloonStyle(BaloonAlign.LEFT, PlayerChatViewOrientation.ArrowOnBottom);
			}
			return new BaloonStyle(BaloonAlign.CENTER, PlayerChatViewOrientation.ArrowOnBottom);
		}
		// Other tables always center the balloon and use the orientation given to Create.
		if(m_Table.IsNULL() || m_Player == null)
		{
			return new BaloonStyle(BaloonAlign.CENTER, m_DefaultValign);
		}
		return new BaloonStyle(BaloonAlign.CENTER, m_DefaultValign);
	}

}
