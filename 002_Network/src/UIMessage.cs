/*
 * Shows a pop-up bubble for an incoming chat message and lets the player answer it by voice.
 * ReceiveMessage filters the incoming event, removes any bubble already shown and builds a new
 * one. The new bubble's Create lays out the avatar, nick, time and text from a chain of computed
 * rects. After that, buttons, timers and recognizer callbacks all feed events into ProcessEvent,
 * which runs the handler for the current state from a state-by-event table. Update runs per-frame
 * work for some states from a parallel array, and a reply is sent as a PostMessage packet before
 * the bubble fades out and removes itself.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Network.Packets;

[AddComponentMenu("GUI/Scripts/Message")]
public class UIMessage : UINode
{
	/// <summary>
	/// Bubble width in local units; every horizontal layout value below is derived from it.
	/// </summary>
	public const float WIDTH = 362.0f;
	const float MARGIN = 10.0f;
	const float AVATAR_SIZE = 61.0f;
	/// <summary>
	/// Seconds of fade-out; Update maps the remaining close time to alpha against this value.
	/// </summary>
	const float CLOSE_TIME = 1.0f;
	const float SHOW_TIME = 5.0f;
	const float SENDING_TIME = 5.0f;
	const float READY_TIME = 2.0f;

	/// <summary>
	/// Members are used as column indices into m_StateEventProcessor, so their order must match the
	/// table's columns built in Create.
	/// </summary>
	enum Event
	{
		Timeout,
		SpeechButton,
		CancelButton,
		RecognitionSuccess,
		RecognitionFailure,
		BubbleButton
	}

	/// <summary>
	/// Members are used as row indices into both m_StateEventProcessor and m_StateUpdate, so
	/// reordering them requires reordering both tables.
	/// </summary>
	enum State
	{
		NoSpeech,
		Idle,
		PreRecording,
		Recording,
		Processing,
		Ready,
		Closing
	}

	public enum Side
	{
		Left,
		Top
	}

	/// <summary>
	/// The bubble currently shown; ReceiveMessage removes it before creating a replacement, so at
	/// most one exists through that path.
	/// </summary>
	public static UIMessage instance = null;

	// -------------------------------------------------------------------------

	PlayerInfo m_Player;
	Message m_Message;
	Recognizer m_Recognizer;
	Side m_Side;
	string m_Response = string.Empty;
	/// <summary>
	/// True while the window is extended by one response row; keeps the increase and decrease
	/// helpers from applying their delta twice.
	/// </summary>
	bool m_Increased = false;
	/// <summary>
	/// Seconds left until a Timeout event is raised; null means no timeout is pending.
	/// </summary>
	float? m_Timeout = null;
	/// <summary>
	/// Seconds left of the fade-out; null means not fading, and reaching zero removes the node.
	/// </summary>
	float? m_TimeoutClose = null;
	float m_SendingTime = 0.0f;

	UIButton m_SpeechButton;
	UIButton m_SendButton;
	UIButton m_CancelButton;
	UIImage m_ResponseGroupBack;
	UIText m_ResponseLabel;
	UIMessageProgress m_ProgressImage;
	UIImage m_Background;
	UIButton m_BubbleButton;

	State m_State = State.Idle;
	Action[,] m_StateEventProcessor;
	Action[] m_StateUpdate;

	// MARK: -

	static bool m_Enabled = true;
	/// <summary>
	/// Senders not found in the friend list still get a bubble, with a PlayerInfo that holds only
	/// their ID.
	/// </summary>
	public static void ReceiveMessage(UINodeObserver _Holder, string _ID, Vector2 _Pivot, Side _Side, MessageReceiveEventArgs _Args)
	{
		if (!Enabled) return;
		if (_Args.Offline) return;
		if (_Args.Message.PlayerID == Account.instance.ID) return;
		if (!_Args.IsUnread) return; // Already show, do not smash again
		if (_Holder == null) return; // No UI Node observer
		if (_Args.Message.Text.Contains(Network.Packets.Message.SUPPORT_PROBLEM_SOLVED_QUESTION)) return; // Hide "service: is the issue was resolved" messages to user

		PlayerInfo player = FriendManager.instance.GetFriend(_Args.Message.PlayerID);

		if (player == null) // if the message from you
		{
			player = new PlayerInfo() { ID = _Args.Message.PlayerID };
		}

		if(instance.IsNotNULL())
		{
			instance.Remove();
		}

		instance = UINodeObserver.Create<UIMessage>(_Holder, _ID);
		instance.Create(_Pivot, _Side, _Args.Message, player);
	}

	/// <summary>
	/// Turning this off while a bubble is shown starts that bubble's fade by setting its close
	/// timer without changing its state; turning it on only affects later messages.
	/// </summary>
	public static bool Enabled
	{
		set
		{
			if(m_Enabled != value)
			{
				if(!value && instance.IsNotNULL())
				{
					instance.m_TimeoutClose = CLOSE_TIME;
				}
			}
			m_Enabled = value;
		}
		get { return m_Enabled; }
	}

	// -------------------------------------------------------------------------

	UIStyle BubbleStyle
	{
		get
		{
			switch(m_Side)
			{
				case Side.Left: return UIRender.GetStyle("message_bubble_left");
				case Side.Top: return UIRender.GetStyle("message_bubble_top");
				default: Print.LogError("Unknown side: " + m_Side);
					return UIStyle.none;
			}
		}
	}

	UIStyle NickStyle
	{
		get { return UIRender.GetStyle("message_bubble_nick"); }
	}

	UIStyle TimeStyle
	{
		get { return UIRender.GetStyle("message_bubble_time"); }
	}

	UIStyle MessageStyle
	{
		get { return UIRender.GetStyle("message_bubble_text"); }
	}

	float StandardHeight
	{
		get { return m_Side == Side.Left ? 96 : 102; }
	}

	Rect StandardRect
	{
		get { return new Rect(0, 0, WIDTH, StandardHeight); }
	}

	float ButtonSize
	{
		get { return 46; }
	}

	Rect AvatarRect
	{
		get { return new Rect(BubbleStyle.Padding.left, BubbleStyle.Padding.top, AVATAR_SIZE, AVATAR_SIZE); }
	}

	float AfterAvatarX
	{
		get { return AvatarRect.xMax + MARGIN; }
	}

	/// <summary>
	/// Text width between the avatar and a column reserved for the speech button; e.g. with left
	/// and right padding of 10, AfterAvatarX is 10 + 61 + 10 = 81 and this is 362 - 81 - (10 + 46)
	/// = 225.
	/// </summary>
	float AvailableWidth
	{
		get { return StandardRect.xMax - AfterAvatarX - (BubbleStyle.Padding.right + ButtonSize); }
	}

	Vector2 MessageSize
	{
		get { return MessageStyle.CalcSize(m_Message.Text, AvailableWidth, true); }
	}

	Vector2 NickSize
	{
		// The nick may use at most 70% of the text width; TimeRect takes the rest of that row.
		get { return NickStyle.CalcSize(m_Player.Nick, AvailableWidth * 0.7f, true); }
	}

	Rect NickRect
	{
		get { return new Rect(AfterAvatarX, AvatarRect.y, NickSize.x, NickSize.y); }
	}

	Rect TimeRect
	{
		get { return new Rect(NickRect.xMax, NickRect.y, AvailableWidth - NickRect.width, NickRect.height); }
	}

	/// <summary>
	/// Caps the message text at half the camera height, so a long message cannot make the bubble
	/// taller than that.
	/// </summary>
	float MessageHeight
	{
		get { return Mathf.Min(MessageSize.y, UICamera.halfHeight); }
	}

	Rect MessageRect
	{
		get { return new Rect(NickRect.x, NickRect.yMax, MessageSize.x, MessageHeight); }
	}

	/// <summary>
	/// Top of the area under the content: whichever ends lower, the message text or the avatar.
	/// </summary>
	float ResponseY
	{
		get { return Mathf.Max(MessageRect.yMax, AvatarRect.yMax); }
	}

	float FinalHeight
	{
		get { return ResponseY + BubbleStyle.Padding.bottom; }
	}

	Rect FinalRect
	{
		get { return new Rect(StandardRect.x, StandardRect.y, StandardRect.width, FinalHeight); }
	}

	/// <summary>
	/// Row added below the content while replying: starts at the avatar's left edge, runs to the
	/// speech button's right edge and is one button tall.
	/// </summary>
	Rect ResponseRect
	{
		get { return new Rect(AvatarRect.x, ResponseY, SpeechButtonRect.xMax - AvatarRect.x, ButtonSize); }
	}

	Rect SpeechButtonRect
	{
		// Sits right after the time text, at the far end of AvailableWidth, inside the column
		// reserved by ButtonSize.
		get { return new Rect(TimeRect.xMax, TimeRect.y, ButtonSize, ButtonSize); }
	}

	/// <summary>
	/// Square at the right end of ResponseRect, where the speech, progress and send controls go
	/// during a reply.
	/// </summary>
	Rect SpeechButtonDownRect
	{
		get { return new Rect(ResponseRect.xMax - ResponseRect.height, ResponseRect.y, ResponseRect.height, ResponseRect.height); }
	}

	// MARK: -

	void Update()
	{
		// The Timeout handler may change state or remove the node, which the IsNULL check further
		// down accounts for.
		if(m_Timeout != null)
		{
			m_Timeout -= Time.deltaTime;
			if(m_Timeout.Value <= 0) ProcessEvent(Event.Timeout);
		}

		if(m_TimeoutClose != null)
		{
			m_TimeoutClose -= Time.deltaTime;
			// With CLOSE_TIME at 1 this reduces to the remaining close time clamped to 0..1, e.g.
			// 0.25 s left gives alpha 0.25, while remaining values above 1 stay fully opaque.
			float alpha = Mathf.Clamp01(1.0f - (1.0f - m_TimeoutClose.Value) / CLOSE_TIME);
			Color = new Color(1.0f, 1.0f, 1.0f, alpha);
			if(m_TimeoutClose != null && m_TimeoutClose <= 0) Remove();
		}

		// Remove above can destroy this node; stop before running the per-state update on it.
		if (this.IsNULL()) return;

		if(m_StateUpdate[(int)m_State] != null)
		{
			m_StateUpdate[(int)m_State]();
		}
	}

	// -------------------------------------------------------------------------

	void Create(Vector2 _Pivot, Side _Side, Message _Message, PlayerInfo _Player)
	{
		SoundManager.instance.PlaySfx2D("MsgIn");

		// Registers the node as a notification-priority group; DoDestroy unregisters it.
		UIRender.RegisterGroup(this, UICamera.viewPort, UIPriority.Notifications);

		// A null cell means the event is not accepted in that state and ProcessEvent logs an
		// error, while Pass accepts it and does nothing. The bubble button only acts in NoSpeech
		// and Idle, so tapping the bubble while replying is ignored.
		m_StateEventProcessor = new Action[7, 6]
		{
		//					Timeout							    | SpeechButton					| CancelButton									| RecognitionSuccess							| RecognitionFailure							| BubbleButton
		/* NoSpeech     */ { new Action(StartClosing),				null,							null,											null,											null,											new Action(OpenMessages)    },
		/* Idle         */ { new Action(StartClosing),				new Action(StartRecoding),		null,											null,											null,											new Action(OpenMessages)    },
		/* PreRecording */ { null,									null,							null,											null,											new Action(RevertToIdle),						null                        },
		/* Recording    */ { new Action(StartProcessing),			new Action(StartProcessing),	new Action(RevertToIdle),						new Action(StartReady),							new Action(RevertToIdle),						new Action(Pass)            },
		/* Processing   */ { null,									null,							new Action(RevertToIdle),						new Action(StartReady),							new Action(RevertToIdle),						new Action(Pass)            },
		/* Ready        */ { new Action(StartSending),				new Action(StartSending),		new Action(RevertToIdle),						null,											null,											new Action(Pass)            },
		/* Closing      */ { null,									null,							null,											null,											null,											new Action(Pass) }
		};

		// Per-frame handlers indexed by State; null entries mean the state has no per-frame work.
		m_StateUpdate = new Action[]
		{
		/* NoSpeech     */  null,
		/* Idle         */  null,
		/* PreRecording */  new Action(UpdatePreRecording),
		/* Recording    */  new Action(UpdateRecording),
		/* Processing   */  null,
		/* Ready        */  new Action(UpdateReady),
		/* Closing      */  null
		};

		m_Side = _Side;
		m_Player = _Player;
		m_Message = _Message;

		// Calculate state
		m_State = Account.instance.EnableSpeechKit ? State.Idle : State.NoSpeech;
		// The node size comes from FinalRect, whose rect chain reads m_Side, m_Player and
		// m_Message, so these must be set before this call.
		Create(new Rect(_Pivot.x, _Pivot.y, FinalRect.width, FinalRect.height));

		// Create background
		m_Background = UIImage.Create(this, "window_background", RectInLCS, BubbleStyle);

		// Button
		m_BubbleButton = UIButton.Create(this, "button", RectInLCS, string.Empty, UIStyle.none,
			() =>
			{
				ProcessEvent(Event.BubbleButton);
			},
			null);

		// Start timeout timer
		m_Timeout = SHOW_TIME;

		// Create avatar
		UIPlayerAvatar.Create(this, "avatar", AvatarRect, m_Player);

		// Create nick
		UIPlayerNick.Create(this, "nick", NickRect, m_Player, NickStyle, false);

		// Create time
		UIText.Create(this, "time", TimeRect, m_Message.Date.ToString("H:mm"), TimeStyle);

		// Create message
		string text = m_Message.Deleted ? Language.Get("CHAT_MESSAGE_DELETED") : m_Message.Text;
		UIText.Create(this, "text", MessageRect, text, MessageStyle);

		// Create "speech" button
		if(m_State == State.Idle) CreateSpeechButton();
	}

	void CreateSpeechButton()
	{
		m_SpeechButton = UIButton.Create(this, "button_speech", SpeechButtonRect, string.Empty, true, 
			UIRender.GetStyle("message_bubble_mic"),
			() =>
			{
				ProcessEvent(Event.SpeechButton);
			});
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();

		UIRender.UnregisterGroup(this);
	}


	// -------------------------------------------------------------------------

	void ProcessEvent(Event _Event)
	{
		// Handlers set m_State themselves; this only looks up and runs the cell for the current
		// state and event.
		if(m_StateEventProcessor[(int)m_State, (int)_Event] != null)
		{
			m_StateEventProcessor[(int)m_State, (int)_Event]();
		}
		else
		{
			Print.LogError("Invalid event: " + _Event + " for state: " + m_State);
		}
	}

	/// <summary>
	/// Closing accepts no Timeout, so clearing m_Timeout stops further timeout events; the fade in
	/// Update then removes the node.
	/// </summary>
	void StartClosing()
	{
		m_TimeoutClose = CLOSE_TIME;
		m_Timeout = null;
		if(m_SpeechButton.IsNotNULL()) m_SpeechButton.Condition = false; // Disable speech button
		m_State = State.Closing;
	}

	/// <summary>
	/// The callbacks may arrive after the node is gone, hence the IsNULL checks. A non-empty result
	/// becomes the trimmed response and raises RecognitionSuccess, while empty text or an error
	/// raises RecognitionFailure. The state stays PreRecording until UpdatePreRecording sees the
	/// recognizer actually recording.
	/// </summary>
	void StartRecoding()
	{
		m_TimeoutClose = null;
		m_State = State.PreRecording;
		m_Recognizer = SpeechManager.instance.Begin((_Result) =>
		{
			if (this.IsNULL()) return;

			if (!string.IsNullOrEmpty(_Result))
			{
				m_Response = _Result.Trim();
				m_SendingTime = Time.time + SENDING_TIME;
				ProcessEvent(Event.RecognitionSuccess);
			}
			else
			{
				ProcessEvent(Event.RecognitionFailure);
			}
			m_Recognizer = null;

		}, (_Error) =>
		{
			if (this.IsNULL()) return;
			ProcessEvent(Event.RecognitionFailure);
		});
	}

	/// <summary>
	/// Changes only the height of the node's local rect and keeps its top-left corner.
	/// </summary>
	void ChangeNodeHeight(UINode _Node, float _Delta)
	{
		Rect rect = _Node.RectInLCS;
		rect.height += _Delta;
		_Node.RectInLCS = rect;
	}

	void IncreaseWindowHeight()
	{
		if(m_Increased) return;
		// Grows by one response row plus margin, e.g. 46 + 10 = 56 units, on the node, its
		// background and its full-size tap button, so all three stay the same size.
		ChangeNodeHeight(this, ResponseRect.height + MARGIN);
		ChangeNodeHeight(m_Background, ResponseRect.height + MARGIN);
		ChangeNodeHeight(m_BubbleButton, ResponseRect.height + MARGIN);
		m_Increased = true;
	}

	void DecreaseWindowHeight()
	{
		if(!m_Increased) return;
		ChangeNodeHeight(this, -ResponseRect.height - MARGIN);
		ChangeNodeHeight(m_Background, -ResponseRect.height - MARGIN);
		ChangeNodeHeight(m_BubbleButton, -ResponseRect.height - MARGIN);
		m_Increased = false;
	}

	/// <summary>
	/// Undoes any reply in progress: removes the response controls and restores the speech button
	/// to its header position, recreating it if StartReady removed it. It also restarts the show
	/// timer.
	/// </summary>
	void RevertToIdle()
	{
		m_State = State.Idle;
		m_TimeoutClose = null;
		m_Timeout = SHOW_TIME;
		if(m_ResponseGroupBack.IsNotNULL()) m_ResponseGroupBack.Remove();
		if(m_CancelButton.IsNotNULL()) m_CancelButton.Remove();
		if(m_ResponseLabel.IsNotNULL()) m_ResponseLabel.Remove();
		if(m_ProgressImage.IsNotNULL()) m_ProgressImage.Remove();

		// A live recognizer is cancelled; otherwise a result has already arrived and the stored
		// response is discarded.
		if (m_Recognizer != null)
		{
			m_Recognizer.Cancel();
			m_Recognizer = null;
		}
		else
		{
			m_Response = string.Empty;
		}

		if(m_SendButton.IsNotNULL()) m_SendButton.Remove();

		if(m_SpeechButton.IsNotNULL())
		{
			m_SpeechButton.Rect = SpeechButtonRect;
		}
		else
		{
			CreateSpeechButton();
		}
		DecreaseWindowHeight();
	}

	/// <summary>
	/// Waits for the recognizer to report Recording, then switches state once and builds the reply
	/// row. The timeout becomes the seconds until RecTime, and when it runs out the Recording row
	/// calls StartProcessing.
	/// </summary>
	void UpdatePreRecording()
	{

		if(m_Recognizer != null)
		{
			if (m_Recognizer.Status == Recognizer.State.Recording)
			{
				Print.Log("UIMessage starting recording");
				m_State = State.Recording;
				m_Timeout = m_Recognizer.RecTime - Time.time;

				UIStyle responseBackGroupStyle = UIRender.GetStyle("message_bubble_response");
				UIStyle cancelStyle = UIRender.GetStyle("message_bubble_cancel");
				UIStyle responseTextStyle = new UIStyle(UIRender.GetStyle("message_bubble_text"));
				responseTextStyle.Alignment = TextAnchor.MiddleLeft;

				// Create response back
				Rect rect = ResponseRect;
				// The back image leaves a square at the row's right end free for the speech button
				// and progress ring.
				Rect responseBackRect = new Rect(rect.x, rect.y, rect.width - rect.height, rect.height);
				m_ResponseGroupBack = UIImage.Create(this, "response_group_back", responseBackRect, responseBackGroupStyle);

				// Create cancel button
				Rect cancelRect = new Rect(responseBackRect.x, responseBackRect.y, responseBackRect.height, responseBackRect.height);
				// The cancel button is the back's left square inset by 4 units on each side; the
				// label fills the space from there to the back's right edge, less margins.
				RectOffset offset = new RectOffset(4, 4, 4, 4);
				cancelRect = offset.Remove(cancelRect);
				m_CancelButton = UIButton.Create(this, "button_cancel", cancelRect, string.Empty, true,
					cancelStyle, () =>
					{
						ProcessEvent(Event.CancelButton);
					});

				// Create response label
				Rect responseRect = Rect.MinMaxRect(cancelRect.xMax + MARGIN, cancelRect.y, responseBackRect.xMax - MARGIN, cancelRect.yMax);
				// Shows the remaining seconds as 00:SS, clamped at zero.
				m_ResponseLabel = UIText.Create(this, "response_text", responseRect, Language.Get("MESSAGES_TALKING_PROCESSING") + "\n00:" + Mathf.Max(0, m_Timeout.Value).ToString("00") , responseTextStyle);

				// Move & up "speech" button
				m_SpeechButton.Rect = SpeechButtonDownRect;
				m_SpeechButton.Condition = true; // Can break recognizer

				// Create progress image
				CreateProgressImage();

				// Up message window height
				IncreaseWindowHeight();
			}
		}
	}

	void CreateProgressImage()
	{
		if (m_ProgressImage.IsNotNULL()) m_ProgressImage.Remove();
		m_ProgressImage = UIMessageProgress.Create(this, "progress", SpeechButtonDownRect, UIStyleStateType.Normal, false, UIRender.GetStyle("message_bubble_progress"));
	}

	/// <summary>
	/// Progress fills as recording time runs out: 1 - remaining / MaxTime, e.g. 3 s left of 10
	/// gives 0.7.
	/// </summary>
	void UpdateRecording()
	{
		if(m_Recognizer != null)
		{
			float recTime = Mathf.Max(0, m_Recognizer.RecTime - Time.time);
			m_ProgressImage.Progress = Mathf.Clamp01(1.0f - recTime / m_Recognizer.MaxTime);
			m_ProgressImage.Color = Utility.CreateColor(21, 120, 251);
			m_ResponseLabel.Text = Language.Get("MESSAGES_TALKING_PROCESSING") + "\n00:" + Mathf.Max(0, m_Recognizer.RecTime - Time.time).ToString("00");
		}
	}

	/// <summary>
	/// Reached by timeout or a second press of the speech button; stops recording and waits for the
	/// recognizer callback to raise success or failure.
	/// </summary>
	void StartProcessing()
	{
		m_TimeoutClose = null;
		m_Timeout = null;
		if (m_Recognizer != null) m_Recognizer.Stop();
		m_ResponseLabel.Text = Language.Get("MESSAGES_RECOGNIZE_PROCESSING");
		m_SpeechButton.Condition = false; // Can't break recognition

		m_ProgressImage.Remove();
		m_State = State.Processing;
	}

	/// <summary>
	/// Replaces the speech button with a send button in the same square. Its press reuses the
	/// SpeechButton event, and once READY_TIME passes the Timeout event sends the reply
	/// automatically.
	/// </summary>
	void StartReady()
	{
		m_TimeoutClose = null;
		m_Timeout = READY_TIME;
		m_ResponseLabel.Text = m_Response;
		m_SpeechButton.Remove();

		CreateProgressImage();

		// "Send" button
		m_SendButton = UIButton.Create(this, "button_send", SpeechButtonDownRect, string.Empty, true,
			UIRender.GetStyle("message_bubble_send_fill"),
			() =>
			{
				ProcessEvent(Event.SpeechButton);
			});

		m_State = State.Ready;
	}

	void UpdateReady()
	{
		// Progress grows as the ready timer runs down, e.g. 0.5 s left of 2 gives 0.75.
		float readyTime = Mathf.Max(0, m_Timeout.Value);
		m_ProgressImage.Progress = Mathf.Clamp01(1.0f - readyTime / READY_TIME);
		m_ProgressImage.Color = Utility.CreateColor(207, 95, 33);
	}

	/// <summary>
	/// Posts the reply and parks the disabled send button in the header position. It then removes
	/// the reply row and hands over to StartClosing for the fade-out.
	/// </summary>
	void StartSending()
	{
		m_TimeoutClose = SENDING_TIME;
		m_Timeout = null;
		PostMessage();
		m_SendButton.Condition = false;
		m_SendButton.Rect = SpeechButtonRect;

		m_ResponseGroupBack.Remove();
		m_CancelButton.Remove();
		m_ResponseLabel.Remove();
		if(m_ProgressImage.IsNotNULL()) m_ProgressImage.Remove();
		DecreaseWindowHeight();

		StartClosing();
	}

	/// <summary>
	/// Opens the messages page for the sender and removes the bubble at once, without a fade.
	/// </summary>
	void OpenMessages()
	{
		MenuSignals.Instantiate(UISignals.PageType.Messages, m_Player, true);

		Remove();
	}

	void Pass()
	{

	}

	/// <summary>
	/// Sends the response to the sender's ID with no group; an empty response sends nothing, but
	/// the outgoing sound still plays.
	/// </summary>
	void PostMessage()
	{
		ulong? id = m_Player.ID;
		ulong? groupID = null;

		if (!string.IsNullOrEmpty(m_Response))
		{
			GameClient.instance.Send(new PostMessage(id, groupID, m_Response));
		}
		SoundManager.instance.PlaySfx2D("MsgOut");
	}
}
