using UnityEngine;

/// <summary>
/// Chat balloon over a table: takes the table's pending chat notifications that it accepts
/// (Table.DequeueChatMessage), shows each for SHOW_TIME seconds, and draws it as a background in
/// the left or right style, the text and a reply button that opens the table chat. Subclasses
/// give the styles and place the balloon (GUIPlayerChatView follows a seat).
/// </summary>
public abstract class GUIChatView : UINode
{
	public const float SHOW_TIME = 4f;
	protected const int ROW_COUNT = 3;
	protected static readonly Vector2 OFFSCREEN_OFFSET = new Vector2(-10000f, -10000f);
	private const float REPLY_BUTTON_WIDTH = 40f;

	protected Table m_Table;
	protected ChatText m_ChatText;
	protected string m_Message;
	protected float m_MaxWidth = 350f;
	private float m_ShowTime;

	/// <summary>Horizontal position of the balloon's arrow inside the balloon.</summary>
	public float ArrowOffset { get; protected set; }

	/// <summary>Rect of the balloon body relative to the view.</summary>
	public Rect WindowRect { get; protected set; }

	/// <summary>A message is on screen.</summary>
	public bool Active
	{
		get { return m_ChatText != null; }
	}

	protected abstract UIStyle RightStyle { get; }
	protected abstract UIStyle LeftStyle { get; }
	protected abstract UIStyle DividerStyle { get; }
	protected abstract UIStyle ReplyButtonStyle { get; }

	/// <summary>The reply button sits on the left of the text.</summary>
	protected abstract bool LeftReplyButton { get; }

	protected abstract UIStyle GetTextStyle(string _Text);

	public void Create(Table _Table)
	{
		base.Create(new Rect(0, 0, 0, 0));
		m_Table = _Table;
		Offset = OFFSCREEN_OFFSET;
	}

	/// <summary>
	/// True for messages this view shows; by default every message.
	/// </summary>
	protected virtual bool Accepts(ChatText _Text)
	{
		return true;
	}

	protected virtual void Update()
	{
		if (m_Table.IsNULL())
			return;

		if (Active && Time.time - m_ShowTime > SHOW_TIME)
		{
			m_ChatText = null;
			RemoveAllNodes();
			Offset = OFFSCREEN_OFFSET;
		}

		if (!Active)
		{
			ChatText text = m_Table.DequeueChatMessage(Accepts);
			if (text != null)
			{
				m_ChatText = text;
				m_ShowTime = Time.time;
				RemoveAllNodes();
				BuildMessage();
			}
		}
	}

	/// <summary>
	/// Size of the balloon for _Text wrapped at _MaxWidth, with the reply button beside it.
	/// </summary>
	protected Vector2 CalcBaloonSize(string _Text, float _MaxWidth)
	{
		UIStyle style = GetTextStyle(_Text);
		Vector2 size = style.CalcSize(_Text, _MaxWidth - REPLY_BUTTON_WIDTH);
		return new Vector2(Mathf.Min(_MaxWidth, size.x + REPLY_BUTTON_WIDTH), size.y);
	}

	/// <summary>
	/// Draws m_Message in WindowRect: background, text, divider and reply button.
	/// </summary>
	protected virtual void BuildMessage()
	{
		Offset = Vector2.zero;
		Rect window = WindowRect;
		// The node covers the balloon, so touches reach its reply button.
		RectInLCS = window;
		UIImage.Create(this, "background", window, LeftReplyButton ? LeftStyle : RightStyle);

		float textX = LeftReplyButton ? window.x + REPLY_BUTTON_WIDTH : window.x;
		float buttonX = LeftReplyButton ? window.x : window.xMax - REPLY_BUTTON_WIDTH;
		float dividerX = LeftReplyButton ? window.x + REPLY_BUTTON_WIDTH : window.xMax - REPLY_BUTTON_WIDTH;

		UIText.Create(this, "text", new Rect(textX, window.y, window.width - REPLY_BUTTON_WIDTH, window.height), m_Message, GetTextStyle(m_Message));
		UIImage.Create(this, "divider", new Rect(dividerX, window.y, 1f, window.height), DividerStyle);
		UIButton.Create(this, "reply", new Rect(buttonX, window.y, REPLY_BUTTON_WIDTH, window.height), string.Empty, ReplyButtonStyle,
			() => m_Table.OpenChat(m_ChatText != null ? m_ChatText.Nick + ", " : string.Empty));
	}
}
