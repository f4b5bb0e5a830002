/*
 * Shows a speech bubble for voice chat at a table: it starts speech recognition, shows the
 * recording timer or the recognized text, and posts that text to the table chat. The static
 * instance keeps one panel at a time. A recognition result is stored in m_Response and arms a
 * five-second send deadline. Update switches between a mic button with a recording progress ring
 * and a send button with a countdown ring, and posts on its own when the deadline passes. Cancel
 * either drops recognition or discards the text.
 */
using UnityEngine;

using Network.Packets;

public class UISpeechRec : UINode {

	public static UISpeechRec instance;

	private const string RESPONSE        = "response_image";
	private const string RESPONSE_TEXT   = "response_text";
	private const string BUTTON_CANCEL   = "button_cancel";
	private const string BUTTON_SEND     = "button_send";
	private const string BUTTON_SEND_IMG = "button_send_image";
	private const string BUTTON_INPUT    = "button_record";
	private const string BUTTON_INPUT_IMG= "button_record_image";
	private const string PROGRESS  	= "progress";

	/// <summary>
	/// Seconds the panel stays Active; m_MsgTime is set this far ahead on creation.
	/// </summary>
	private static float LIFE_TIME      = 1000.0f;
	/// <summary>
	/// Delay after a recognition result before the text is sent on its own.
	/// </summary>
	private static float SENDING_TIME   = 5.0f;
	private static float WIDTH 		    = 362.0f;
	private static float HEIGHT_MAX 	= 100.0f;
	private static float SPEECH_BUTTON_WIDTH = 50.0f;

	private Table m_Table;
	private float m_MsgTime;
	private float m_SendingTime;
	private UnityEngine.Rect m_InnerRect;
	private Recognizer m_Recognizer;
	private UIStyle m_CancelStyle;
	private UIStyle m_ResponseStyle;
	private UIStyle m_OuterStyle;

	private string m_Response = string.Empty;

	private UINode       m_ResponseNode;
	private UIText 		 m_ResponseText;
	private UIImage 	 m_SendImage;
	private UIButton 	 m_SendButton;
	private UIImage		 m_RecordImage;
	private UIButton 	 m_RecordButton;
	private UIMessageProgress m_ProgressImage;

	#region Interface

	public static UISpeechRec Instantiate(UINode _Group, Vector2 _Point, Table _Table)
	{
		if ( _Group.IsNULL() )
		{
			Print.LogError("Can't create UISpeechRec with null parent!");
			return null;
		}

		// A new panel removes the existing one, so instance refers to a single panel.
		if ( instance.IsNotNULL() )
		{
			instance.Remove();
		}

		instance = UITools.CreateObject<UISpeechRec>(_Group, "SpeechRec");
		// Places the bubble so its right edge is 23 right of the point and its bottom 8 below it:
		// x = point.x - 339 with width 362, y = point.y - 92 with height 100.
		instance.Create(new Rect(_Point.x - (WIDTH - 23.0f), _Point.y - (HEIGHT_MAX - 8.0f), WIDTH, HEIGHT_MAX), _Table);

		return instance;
	}

	public void Create(Rect _Rect, Table _Table)
	{
		Create(_Rect);

		StartStopRecognize();

		m_MsgTime = Time.time + LIFE_TIME;

		instance.m_Table = _Table;
		instance.m_MsgTime = Time.time + LIFE_TIME;

		// With no recognizer running, the panel removes itself before building any content.
		if (StartStopRecognize() == null)
		{
			Print.LogError("Recognizer is null, apparently!");
			Remove();
			return;
		}

		m_OuterStyle = UIRender.GetStyle("message_bubble_bottom");

		UIImage.Create(this, "outer", RectInLCS, m_OuterStyle);

		m_InnerRect = m_OuterStyle.Padding.Remove(RectInLCS);

		m_ResponseNode = UINode.Create(this, "response", RectInLCS);
		// The inner height becomes the response block's height, so the bubble grows to fit the
		// text.
		m_InnerRect.height = CreateResponse(m_ResponseNode, ResponseRect);

		var rect = RectInLCS;
		// Never shorter than 100; a taller text block plus the outer padding makes the bubble
		// taller.
		rect.height = Mathf.Max(HEIGHT_MAX, m_InnerRect.height + m_OuterStyle.Padding.vertical);
		RectInLCS = rect;
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		// A recognizer still held when the panel is destroyed is cancelled.
		if (m_Recognizer != null)
		{
			m_Recognizer.Cancel();
		}
	}

	private void Update()
	{
		// Auto-send: once text exists and its deadline has passed, the message is posted and the
		// panel removed.
		if (!string.IsNullOrEmpty(m_Response) && Active && Time.time > m_SendingTime)
		{
			PostMessage();
		}

		// PostMessage removes the panel, so the rest of the frame is skipped once it is gone.
		if (this.IsNULL()) {
			return;
		}
			
		if (m_ResponseText.IsNotNULL())
		{
			// Rect and text are refreshed every frame because the label height depends on the
			// current state text.
			m_ResponseText.Rect = LabelRect;
			m_ResponseText.Text = RecState;
		}

		float right = m_InnerRect.xMax - SPEECH_BUTTON_WIDTH;
		float top   = m_InnerRect.y;

		bool updateProgress = false;

		Rect imgRect;

		float progress  = 0f;
		Color progColor = Color.white;

		// Send mode: swaps the mic controls for a send image and button in the right-hand column.
		if (!string.IsNullOrEmpty(m_Response))
		{
			if (m_SendImage.IsNULL())
			{
				m_SendImage = CreateImage(this, BUTTON_SEND_IMG, UIRender.GetStyle("message_bubble_send"), UIStyleStateType.Normal, right, top);
			}
			if ( m_SendImage.IsNULL() ) {
				return;
			}

			imgRect = m_SendImage.Rect;

			if (m_SendButton.IsNULL())
			{
				m_SendButton = UIButton.Create(this, BUTTON_SEND, imgRect, string.Empty, Active, UIStyle.none, PostMessage);
			}

			if (m_RecordButton.IsNotNULL())
			{
				m_RecordButton.Remove();
			}
			if ( m_RecordImage.IsNotNULL() )
			{
				m_RecordImage.Remove();
			}

			float timeLeft = Mathf.Max(0, m_SendingTime - Time.time);
			// Countdown fill: 2 seconds after a result, 3 of 5 are left, which gives progress 0.4.
			progress  = Mathf.Clamp01(1f - timeLeft / SENDING_TIME);
			progColor = Utility.CreateColor(207, 95, 33);
			updateProgress = true;
		}
		else
		{
			if (m_SendImage.IsNotNULL())
			{
				m_SendImage.Remove();
			}
			if (m_SendButton.IsNotNULL())
			{
				m_SendButton.Remove();
			}

			UIStyle style = UIRender.GetStyle("message_bubble_mic");
			bool isRecording = m_Recognizer != null && m_Recognizer.Status == Recognizer.State.Recording;

			if (m_RecordImage.IsNULL())
			{
				m_RecordImage = CreateImage(this, BUTTON_INPUT_IMG, style, isRecording ? UIStyleStateType.Active : UIStyleStateType.Normal, right, top);
			}
			if ( m_RecordImage.IsNULL() ) {
				return;
			}

			imgRect = m_RecordImage.Rect;

			if ( m_RecordButton.IsNULL() )
			{
				m_RecordButton = UIButton.Create(this, BUTTON_INPUT, m_RecordImage.Rect, string.Empty, Active, UIStyle.none, () => StartStopRecognize());
			}

			// RecTime is used as the recording deadline; with MaxTime 10 and 4 seconds left,
			// progress is 0.6.
			if (m_Recognizer != null && m_Recognizer.Status == Recognizer.State.Recording)
			{
				float left = Mathf.Max(0, m_Recognizer.RecTime - Time.time);
				progress  = Mathf.Clamp01(1f - left / m_Recognizer.MaxTime);
				progColor = Utility.CreateColor(21, 120, 251);
				updateProgress = true;
			}
		}

		// The ring overlays whichever button is shown and is removed when neither the countdown
		// nor recording is running.
		if ( updateProgress )
		{
			if ( m_ProgressImage.IsNULL() )
			{
				m_ProgressImage = UIMessageProgress.Create(this, PROGRESS, imgRect, UIStyleStateType.Normal, false, UIRender.GetStyle("message_bubble_progress"));
				// The ring is made event-transparent over the button it covers.
				m_ProgressImage.IgnoreEvents = true;
			}
			m_ProgressImage.Rect = imgRect;

			m_ProgressImage.Progress = progress;
			m_ProgressImage.Color = progColor;
		} else {
			if ( m_ProgressImage.IsNotNULL() )
			{
				m_ProgressImage.Remove();
			}
		}
	}

	/// <summary>
	/// Builds the response background, the cancel button at the top left of its padded area and the
	/// text label. Returns the label height plus the background padding so Create can size the
	/// bubble.
	/// </summary>
	private float CreateResponse(UINode _Parent, Rect _Rect)
	{
		UIStyle style = UIRender.GetStyle("message_bubble_response");
		UIImage.Create(_Parent, RESPONSE, _Rect, style);
		_Rect = style.Padding.Remove(_Rect);

		m_CancelStyle = UIRender.GetStyle("message_bubble_cancel");
		// Cancel drops a running recognizer. With none running it clears the text, which sends
		// Update back to mic mode and stops the auto-send.
		UIButton.Create(_Parent, BUTTON_CANCEL, new Rect(_Rect.x, _Rect.y, m_CancelStyle.SpriteSize.width, m_CancelStyle.SpriteSize.height), string.Empty, Active, m_CancelStyle, () => {
			if (m_Recognizer != null) {
				m_Recognizer.Cancel();
				m_Recognizer = null;
			}
			else {
				m_Response = string.Empty;
			}
		});

		// The text style is a new UIStyle built from the shared one before its alignment is set to
		// middle left.
		m_ResponseStyle = new UIStyle(UIRender.GetStyle("message_bubble_text"));
		m_ResponseStyle.Alignment = TextAnchor.MiddleLeft;
		m_ResponseText = UIText.Create(_Parent, RESPONSE_TEXT, LabelRect, RecState, m_ResponseStyle);

		return LabelRect.height + style.Padding.vertical;
	}

	private UIImage CreateImage(UINode _Parent, string _ID, UIStyle _Style, UIStyleStateType _StyleState, float _XOffset, float _YOffset)
	{
		if ( _Parent.IsNULL() )
		{
			return null;
		}

		// Sizes the image to the sprite for the given style state, with its top-left at the
		// offsets.
		var size = _Style.GetSpriteSize(_StyleState);
		Rect rect = new Rect(_XOffset, _YOffset, size.width, size.height);

		return UIImage.Create(_Parent, _ID, rect, _StyleState, _Style);
	}

	private void PostMessage()
	{
		if (!string.IsNullOrEmpty(m_Response))
		{
			// Sends the text to the table's chat, reporting errors through Print.LogError. The
			// panel is removed whether or not there was text.
			GameClient.instance.Send(new ChatAdd(m_Table.Session.Table.ID, m_Response, null, Print.LogError));
		}

		Remove();
	}

	private Recognizer StartStopRecognize()
	{
		// Toggles recognition. With no recognizer it starts one, a recording one is stopped so its
		// result arrives through the callback, and one in any other state is left alone.
		if (m_Recognizer == null)
		{
			m_Recognizer = SpeechManager.instance.Begin(_Result =>
				{
					if (!string.IsNullOrEmpty(_Result))
					{
						// A non-empty result is trimmed and given its send deadline. The
						// recognizer reference is cleared either way, so the mic can start again.
						m_Response = _Result.Trim();
					
						m_SendingTime = Time.time + SENDING_TIME;
					}

					m_Recognizer = null;
				});
		}
		else if (m_Recognizer.Status == Recognizer.State.Recording)
		{
			m_Recognizer.Stop();
		}

		return m_Recognizer;
	}

	#endregion

	#region C# properties

	/// <summary>
	/// Clamped to 0..1, so it stays 1 until the last second of the lifetime; Active is true only
	/// while at least a second remains.
	/// </summary>
	private float TimesToLeft     { get { return (Mathf.Clamp01(m_MsgTime - Time.time)); } }
	private bool  Active          { get { return (TimesToLeft >= 1.0f); } }
	private bool  Response        { get { return (m_Recognizer != null || !string.IsNullOrEmpty(m_Response)); } }

	private string RecState {
		get {
			string text = m_Response;

			if (m_Recognizer != null)
			{
				if (m_Recognizer.Status == Recognizer.State.Procissing)
				{
					text = Language.Get("MESSAGES_RECOGNIZE_PROCESSING");
				}
				else if (m_Recognizer.Status == Recognizer.State.Recording)
				{
					// Remaining seconds are shown as two digits after "00:", so 7.4 seconds shows
					// 00:07.
					text = string.Format("{0}\n00:{1}", Language.Get("MESSAGES_TALKING_PROCESSING"), Mathf.Max(0.0f, m_Recognizer.RecTime - Time.time).ToString("00"));
				}
			}

			return text;
		}
	}

	private Rect LabelRect {
		get {
			// The label sits right of the cancel button plus a 10-unit gap. Its height grows to
			// fit the text wrapped at its width.
			Rect rect = new Rect(ResponseRect.x + m_CancelStyle.SpriteSize.width + 10.0f, ResponseRect.y, ResponseRect.width - m_CancelStyle.SpriteSize.width - 10.0f, ResponseRect.height);

			// recalc rect size
			Vector2 size = m_ResponseStyle.CalcSize(RecState, rect.width);
			rect.height = Mathf.Max(rect.height, size.y);
			return rect;
		}
	}

	private Rect ResponseRect
	{
		// The inner area minus the 50-wide right column used by the mic or send button.
		get { return new Rect(m_InnerRect.x, m_InnerRect.y, m_InnerRect.width - SPEECH_BUTTON_WIDTH, m_InnerRect.height); }
	}

	#endregion
}
