/*
 * Shows one player's seat at a table: a framed node with avatar, nick, animated money amount,
 * friend star, winner frame, profile button and gift slot. Create builds the view once and
 * subscribes to friend-list updates; each frame Update refreshes money and visibility, advances
 * any forced fade, counter-scales children when the node's scale changes and plays the horizontal
 * join/leave flip. A forced fade blocks view rebuilds and updates until it ends, then rebuilds the
 * view and fires its callback. Subclasses supply the layout rectangles and the gift offset.
 */
using System;
using UnityEngine;

public abstract class GUIPlayerView : UINode
{
	public enum AppearanceState
	{
		NONE = 0,
		JOIN,
		LEAVE
	}

	public enum CurrentDisplayMoneyMode
	{
		InGame = 0,
		LastWin,
		TotalBet
	}

	#region Constants
	/// <summary>
	/// Side of the square gift slot; GiftViewRect offsets by half of it (46) to center the slot on
	/// its anchor.
	/// </summary>
	public const float GIFT_VIEW_SIZE = 92.0f;
	private const float FADE_TIME = 0.5f;
	private const float FLIP_TIME = 0.32f;
	private const float SHIFT_ANIM_TIME = 0.3f;
	#endregion

	#region Protected / Private Fields
	protected UINode m_PlayerView;
	protected UIPlayerNick m_NameView;
	protected UINode m_ContentNode;
	private UIText m_MoneyView;
	protected UINode m_WinnerFrame;
	private UINode m_FriendStar;
	protected UINode m_GiftView;
	protected UIPlayerGift m_Gift;
	private float m_GiftViewShiftPhase = 0.0f;
	private Action m_ForceFadeOutFinishCallback;
	private bool m_ForcedFading = false;
	private bool m_Appear = false;
	/// <summary>
	/// Time.time when the current forced fade started; UpdateForcedFade measures its progress from
	/// here.
	/// </summary>
	private float m_StatTime = 0.0f;
	protected UIStyle m_BackgroundStyle;
	protected float m_DefaultWidth;
	protected float m_DefaultHeight;
	protected float m_DefaultAvatarOffset;
	protected bool m_AppearingScale = false;
	private Vector3 m_PrevScale = Vector3.one;
	#endregion

	#region Abstract Methods / Properties
	public abstract Table Table { get; protected set; }
	protected abstract Rect NameRect { get; }
	protected abstract Rect AvatarRect { get; }
	protected abstract Rect MoneyRect { get; }
	protected abstract float GiftViewOffs { get; }
	#endregion

	#region Protected / Private Methods

	protected Color WinColor
	{
		get { return new Color(1.0f, 0.7058824f, 0.0f); }
	}

	protected Color DefaultColor
	{
		get { return Color.white; }
	}

	#endregion

	protected Color m_MoneyViewColor = Color.white;

	#region Public Interface
	private bool m_Visible = true;
	/// <summary>
	/// -1 means no manual cap; ManualFade replaces it with a value in 0..1 that then caps later
	/// forced fades.
	/// </summary>
	private float m_ManualFadeLimit = -1.0f;
	/// <summary>
	/// Money shown in the text the last time it was written; UpdateView rewrites the text only when
	/// DisplayMoneyValue differs from this.
	/// </summary>
	private double m_PrevMoneyAmount = -1;

	public CurrentDisplayMoneyMode CurrDisplayMoneyMode { get; set; }
	public bool AppearingEffectInProgress { get { return m_AppearingScale; } }

	protected float Scale
	{
		// Ratio of current to design width, e.g. width 240 with m_DefaultWidth 120 gives 2.
		get { return RectInLCS.width / m_DefaultWidth; }
	}

	protected float ScaledAvatarOffset
	{
		get { return Scale * m_DefaultAvatarOffset; }
	}

	public PlayerBase Player { get; private set; }
	public PlayerViewOrientation Orientation { get; protected set; }

	protected Rect ViewRect
	{
		get { return ExtensionUINode.IsNotNULL(m_PlayerView) ? m_PlayerView.RectInLCS : new Rect(0.0f, 0.0f, 0.0f, 0.0f); }
	}

	protected Rect GiftViewRect
	{
		get
		{
			// t grows from 0 to 46 as the shift phase goes 0 to 1, sliding the slot outward: left
			// views move it further left of x = 0, right views further right of the view's right
			// edge.
			float t = Mathf.Clamp01(m_GiftViewShiftPhase) * GIFT_VIEW_SIZE * 0.5f;
			Rect giftBG = Orientation == PlayerViewOrientation.Left ? new Rect(-46.0f - t, GiftViewOffs - 46.0f, GIFT_VIEW_SIZE, GIFT_VIEW_SIZE) :
					new Rect(ViewRect.xMax - 46.0f + t, GiftViewOffs - 46.0f, GIFT_VIEW_SIZE, GIFT_VIEW_SIZE);
			
			return giftBG;
		}
	}

	public bool Visibility
	{
		set
		{
			if(m_Visible != value)
			{
				m_Visible = value;
				InvokeUpdateView();
			}
		}
	}

	protected double DisplayMoneyValue
	{
		get;
		set;
	}

	protected double DynamicMoneyValue
	{
		get;
		set;
	}

	public bool Winner
	{
		get;
		set;
	}

	public UINode GiftView
	{
		get { return m_GiftView; }
	}

	public bool ShiftGiftView
	{
		get;
		set;
	}

	public float FadePhase
	{
		get;
		set;
	}

	public bool ShowOwnPlayer
	{
		get;
		protected set;
	}

	/// <summary>
	/// Gets whether player object is valid and wait for initialization and destroying
	/// as soon. For the sake of interface object providing in the SelectPlaceBox 
	/// person was created and is referred to like to all other gaming persons.
    /// From this point of view, the interface object is valid or not depending on 
	/// characteristics test.
	/// </summary>
	public bool IsValid
	{
		get
		{
			return Player != null && !Player.Leave;
		}
	}

	protected virtual void Update()
	{
		InvokeUpdateView();
		// Runs after InvokeUpdateView, which returns early while a forced fade is active, so the
		// money and view stay frozen until the fade ends.
		UpdateForcedFade();

		// Scale changes made by the join/leave flip are skipped so the flip does not counter-scale
		// children mid-animation.
		if(m_PrevScale != transform.localScale && !m_AppearingScale)
		{
			OnScaleChanged();
		}

		UpdateAppearanceState();
	}

	protected override void UpdateSizes(Rect _Prev, Rect _New)
	{
		base.UpdateSizes(_Prev, _New);

		if(ExtensionUINode.IsNotNULL(m_PlayerView))
		{
			RecreateView();
		}
	}

	/// <summary>
	/// Set Display Money Start Point
	/// </summary>
	public void SetDisplayMoneyStartPoint(double _Value)
	{
		m_PrevMoneyAmount = DisplayMoneyValue;
	}

	public void ManualFade(float _Phase)
	{
		if(!IsValid || m_ForcedFading)
		{
			return;
		}

		// The clamped value becomes the cap for later forced fades; Fade itself receives the
		// unclamped phase.
		m_ManualFadeLimit = Mathf.Clamp01(_Phase);
		Fade(_Phase);
	}

	public void EndWinnerEffectWithFade()
	{
		this.Table.WinnerFrame.EndAnimationWithFade();
	}

	public virtual void EnableWinnerEffect(string _Text = null, float _ShowTime = -1.0f)
	{
		Winner = true;

		// The table owns one shared winner frame; this view only hands it its own m_WinnerFrame
		// node, and the callback clears Winner when the animation finishes.
		this.Table.WinnerFrame.StartAnimation(this, m_WinnerFrame, () => {
			Winner = false;
		}, _Text, _ShowTime);
	}

	/// <summary>
	/// Only records the fade; UpdateForcedFade drives it from Update, and _Appear chooses fading in
	/// (true) or out (false).
	/// </summary>
	public void ForcedFadeOut(bool _Appear, Action _OnAnimationFinished)
	{
		m_ForceFadeOutFinishCallback = _OnAnimationFinished;
		m_ForcedFading = true;
		m_StatTime = Time.time;
		m_Appear = _Appear;
	}

	#endregion

	#region Main Methods
	protected virtual void Create(Rect _Rect, Table _Table, PlayerBase _Player, 
									bool _ShowOwnPlayer, PlayerViewOrientation _Orientation, bool _EnableGiftButton = true)
	{
		base.Create(_Rect);
		// Stored before InvokeCreateView because CreateView reads it when building the gift slot.
		m_EnableGiftButton = _EnableGiftButton;

		Table = _Table;
		Player = _Player;
		Orientation = _Orientation;
		ShowOwnPlayer = _ShowOwnPlayer;

        // Alignment center point
		RectInLCS = new Rect(-0.5f * RectInLCS.width, -0.5f * RectInLCS.height, RectInLCS.width, RectInLCS.height);
		Offset += new Vector2(0.5f * RectInLCS.width, 0.5f * RectInLCS.height);
        TouchOffset = new RectOffs(-46.0f, 46.0f, -46.0f, 46.0f);

		InvokeCreateView(true);

		// Paired with the unsubscription in DoDestroy so a destroyed view no longer gets
		// friend-list events.
		FriendManager.OnUpdateList += OnUpdateFriends;
	}

	protected override void DoDestroy()
	{
		FriendManager.OnUpdateList -= OnUpdateFriends;
		CheckRemoveWinnerFrame();
		base.DoDestroy();
	}

	private void CheckRemoveWinnerFrame()
	{
		// Ends the shared frame's animation only when it is attached to this view, so another
		// seat's winner effect is left running.
		if(Winner && ExtensionUINode.IsNotNULL(Table) 
			&& ExtensionUINode.IsNotNULL(Table.WinnerFrame)
			&& ExtensionUINode.IsEqual(Table.WinnerFrame.Player, this))
		{
			Table.WinnerFrame.EndAnimation();
		}
	}

	private void UpdateAppearanceState()
	{
		switch (m_AppearanceState)
		{
			case AppearanceState.JOIN:
				ShowCoroutine();
				break;
			case AppearanceState.LEAVE:
				HideCoroutine();
				break;
		}
	}

	private void UpdateForcedFade()
	{
		if(!m_ForcedFading)
		{
			return;
		}

		// Progress 0..1 over FADE_TIME; e.g. 0.25 s after start gives 0.5.
		float phase = Mathf.Clamp01((Time.time - m_StatTime) / FADE_TIME);
		float fadePhase = 1.0f;

		if(m_ManualFadeLimit == -1.0f)
		{
			fadePhase = Mathf.Clamp01(m_Appear ? phase : 1.0f - phase);
		}
		else
		{
			// With a manual cap the alpha never exceeds it, e.g. cap 0.5, appearing, progress 0.8
			// gives 0.5.
			fadePhase = Mathf.Clamp01(m_Appear ? Mathf.Min(m_ManualFadeLimit, phase) :Mathf.Min(m_ManualFadeLimit, 1.0f - phase));
		}

		Fade(fadePhase);

		if(phase >= 1.0f)
		{
			// Cleared before RecreateView and the callback, because RecreateView returns early
			// while the flag is set.
			m_ForcedFading = false;
			
			RecreateView();
			UpdateView();

			if(m_ForceFadeOutFinishCallback != null)
			{
				m_ForceFadeOutFinishCallback();
			}
		}
	}

	private void Fade(float _Phase)
	{
		if(ExtensionUINode.IsNotNULL(m_PlayerView))
		{
			// Only the alpha changes; the view's RGB is kept.
			m_PlayerView.Color = new Color(m_PlayerView.Color.r, m_PlayerView.Color.g, m_PlayerView.Color.b, _Phase);
		}

		FadePhase = _Phase;
	}

	private void RecreateView()
	{
		if(m_ForcedFading)
		{
			return;
		}
		
		CheckRemoveWinnerFrame();
		
		if(ExtensionUINode.IsNotNULL(m_PlayerView))
		{
			m_PlayerView.Remove();
		}
		
		// Passes false so a rebuilt view appears at once without the join flip.
		InvokeCreateView(false);
	}

	private void InvokeCreateView(bool _Animate)
	{
		if(!IsValid)
		{
			return;
		}

		if(ExtensionUINode.IsNotNULL(m_PlayerView))
		{
			m_PlayerView.Remove();
		}

		if(Player == null || Player.Leave)
		{
			return;
		}

		// The local account's own seat gets no view unless ShowOwnPlayer is set, so m_PlayerView
		// stays empty in that case.
		if(!ShowOwnPlayer && Player.Info.IsAccount)
		{
			return;
		}

		CreateView();

		if(_Animate)
		{
			// Starts the join flip that UpdateAppearanceState advances each frame.
			m_AppearanceState = AppearanceState.JOIN;
			m_AppearanceStateChangedTime = Time.time;
		}
	}

	protected virtual void CreateView()
	{
		m_PlayerView = UINode.Create(this, "player", RectInLCS, false);
        m_PlayerView .TouchOffset = new RectOffs(-46.0f, 46.0f, -46.0f, 46.0f);
        UIImage.Create(m_PlayerView, "background", ViewRect, m_BackgroundStyle);
		
		UIPlayerAvatar.Create(m_PlayerView, "avatar", AvatarRect, Player.Info);
		
		m_NameView = UIPlayerNick.Create(m_PlayerView, "name", NameRect, Player.Info, UIRender.GetStyle("game_opponent_name"), false, 10);
		m_MoneyView = UIText.Create(m_PlayerView, "amount", MoneyRect, string.Empty, UIRender.GetStyle("game_opponent_amount"));
		UpdateMoneyView();
		m_ContentNode = UINode.Create(m_PlayerView, "content_node", ViewRect);

				
		// Tutorial players get no profile button and, further down, no gift slot.
		if (Player.Type != PlayerType.Tutorial)
        {
            UIButton button = UIButton.Create(m_PlayerView, "show_profile", ViewRect, string.Empty, UIStyle.none, () =>
            {
                UIDialogProfile.Instantiate(this.Table,
                    Player.Info.IsAccount ? Account.instance.Info : Player.Info);
            });
	        button.Deferred = () =>
	        {
		        // Only the local account's seat shows the fast actions panel, placed at the world
		        // position of this node's center.
		        if (this.Player.Info.IsAccount && ExtensionUINode.IsNotNULL(this.Table.FastActionsPanel))
		        {
			        this.Table.FastActionsPanel.Show(this.transform.TransformPoint(this.RectInLCS.center));
		        }
	        };
        }
        
        m_WinnerFrame = UINode.Create(m_PlayerView, "winnerview", ViewRect);
        
        m_FriendStar = UIImage.Create(m_PlayerView, "friendstar", new Rect(m_PlayerView.RectInLCS.x - 10.0f, m_PlayerView.RectInLCS.y + 20.0f, 20.0f, 20.0f), 
				AppConfig.IS_HD ? UIRender.GetStyle("game_opponent_friend_hd") : UIRender.GetStyle("game_opponent_friend"));

		m_FriendStar.IgnoreEvents = true;
		// Set from current friend status here and again on each friend-list update through
		// OnUpdateFriends.
		m_FriendStar.gameObject.SetActive(Player.Info.IsFriend);

		if(Player.Type != PlayerType.Tutorial)
		{
			m_GiftView = UINode.Create(m_PlayerView, "gift", GiftViewRect, true);

			// The gift getter reads Player on each call, so it yields null once Player is gone;
			// the last boolean flips the slot's layout for right-facing views.
			m_Gift = UIPlayerGift.Create(m_GiftView, "view", new Rect(-46, -46f, 92f, 92f), () => (Player != null) ? Player.Gift : null, 
				() =>
					{
						Print.Log ("GUIPlayerView gift delegate");
						if (ExtensionUINode.IsNotNULL(Table))
						{
							Table.GiftDialogForPlayer(Player);
						}
						else
						{
							Print.LogError("The Table is null!");
						}
					},
					Orientation == PlayerViewOrientation.Right,
					m_EnableGiftButton);
		}

		// A fresh view starts fully opaque, overriding any phase left from an earlier fade.
		FadePhase = 1.0f;
		
		InvokeUpdateView();
	}	
	
	private void InvokeUpdateView()
	{
		if(m_ForcedFading)
		{
			return;
		}

		if(!IsValid)
		{
			return;
		}

		if(Player == null || Player.Leave)
		{
			return;
		}

		if(!ShowOwnPlayer && Player.Info.IsAccount)
		{
			return;
		}

		UpdateMoneyValue();
		UpdateView();
	}

	protected virtual void UpdateMoneyValue()
	{
		double perfectMoneyValue = GetDisplayMoneyTargetValue();
		m_MoneyViewColor = GetDisplayMoneyColor();

		// Gaps larger than 5 close gradually, smaller ones snap, so the amount counts toward the
		// target over several frames.
		double difference = perfectMoneyValue - DisplayMoneyValue;
		if (Math.Abs(difference) > 5)
		{
			if (10.0f * Time.deltaTime < 1.0f)
			{
				// Moves 10 * deltaTime of the whole-unit gap per frame, e.g. gap 1000 at deltaTime
				// 0.02 advances 200; when a frame lasts 0.1 s or more the whole gap is taken at
				// once.
				difference = ( (long)difference * 10L ) * (double)Time.deltaTime;
			}

			DisplayMoneyValue += difference;
		}
		else
		{
			DisplayMoneyValue = perfectMoneyValue;
		}
	}

	protected virtual void UpdateView()
	{
		if(m_PrevMoneyAmount != DisplayMoneyValue)
		{
			UpdateMoneyView();
		}

		if(ExtensionUINode.IsNotNULL(m_PlayerView))
		{
			m_PlayerView.gameObject.SetActive(m_Visible);
		}

		if(ExtensionUINode.IsNotNULL(GiftView))
		{
			if(ShiftGiftView && m_GiftViewShiftPhase < 1.0f)
			{
				// The slot slides over SHIFT_ANIM_TIME (0.3 s) and is re-placed only while the
				// phase is moving.
				m_GiftViewShiftPhase = Mathf.Clamp01(m_GiftViewShiftPhase + Time.deltaTime / SHIFT_ANIM_TIME);
				GiftView.Rect = GiftViewRect;
			}
			else if(!ShiftGiftView && m_GiftViewShiftPhase > 0.0f)
			{
				m_GiftViewShiftPhase = Mathf.Clamp01(m_GiftViewShiftPhase - Time.deltaTime / SHIFT_ANIM_TIME);
				GiftView.Rect = GiftViewRect;
			}
		}
	}

	private void UpdateMoneyView()
	{
		if (ExtensionUINode.IsNotNULL(m_MoneyView))
		{
			m_PrevMoneyAmount = DisplayMoneyValue;
			m_MoneyView.Color = m_MoneyViewColor;
			m_MoneyView.Text = DisplayMoneyValue.ToString("C", Utility.CurrencyFormatInfo);
		}
	}

	protected virtual void OnScaleChanged()
	{
		UnscaleNode(m_GiftView);
	}

	protected void UnscaleNode(UINode _Node)
	{
		// Each axis gets the reciprocal of this node's scale, e.g. 0.5 becomes 2, so the child
		// keeps its on-screen size; a zero axis gives 1 to avoid dividing by zero.
		Vector3 unscaledSize = new Vector3(GetUnscaledFactor(transform.localScale.x), GetUnscaledFactor(transform.localScale.y), GetUnscaledFactor(transform.localScale.z));
		if(ExtensionUINode.IsNotNULL(_Node))
		{
			_Node.transform.localScale = unscaledSize;
		}
	}

	private float GetUnscaledFactor(float _Crd)
	{
		return Mathf.Approximately(0.0f, _Crd) ? 1.0f : 1.0f / _Crd;
	}

	public virtual void HideContent()
	{

	}

	public virtual void ShowContent()
	{

	}

	#endregion


	#region Fast Open/Close Player View
	private AppearanceState m_AppearanceState = AppearanceState.NONE;
	
	private float m_AppearanceStateChangedTime = 0.0f;

	private bool m_EnableGiftButton;

	/// <summary>
	/// Without _Immediate this only starts the leave flip; HideCoroutine later calls Remove(true)
	/// to destroy the node.
	/// </summary>
	public void Remove(bool _Immediate = false)
	{
		if (_Immediate)
		{
			base.Remove(-1.0f);
		}
		else
		{
			m_AppearanceState = AppearanceState.LEAVE;
			m_AppearanceStateChangedTime = Time.time;
		}
	}

	private void ShowCoroutine()
	{
		if (ExtensionUINode.IsNULL(this))
		{
			return;
		}
		
		float changeTime = Time.time - m_AppearanceStateChangedTime;
		if (changeTime < FLIP_TIME)
		{
			m_AppearingScale = true;
			Vector3 playerViewScale = transform.localScale;
			// The width eases from 0.01 to 1 over FLIP_TIME (0.32 s), so the view unfolds
			// horizontally.
			playerViewScale.x = Utility.EaseOutQuadFunc(0.01f, 1.0f, changeTime / FLIP_TIME);
			transform.localScale = playerViewScale;
		}
		else
		{
			Vector3 playerViewScale = transform.localScale;
			playerViewScale.x = 1.0f;
			transform.localScale = playerViewScale;
			
			m_AppearingScale = false;
			m_AppearanceState = AppearanceState.NONE;
		}
	}

	private void HideCoroutine()
	{
		if (ExtensionUINode.IsNULL(this))
		{
			return;
		}

		m_AppearingScale = true;

		// Called on every frame of the leave flip, not once.
		HideContent();

		float changeTime = Time.time - m_AppearanceStateChangedTime;
		if (changeTime < FLIP_TIME)
		{
			Vector3 playerViewScale = transform.localScale;
			// The width eases from 1 to 0, folding the view before it is destroyed.
			playerViewScale.x = Utility.EaseOutQuadFunc(1.0f, 0.0f, changeTime / FLIP_TIME);
			transform.localScale = playerViewScale;
		}
		else
		{              
			Remove(true);
			m_AppearingScale = false;
			m_AppearanceState = AppearanceState.NONE;
		}
	}
	#endregion

	#region Money Display
	protected virtual double GetDisplayMoneyTargetValue()
	{
		if (Player != null && !Player.Leave)
		{
			switch (CurrDisplayMoneyMode)
			{
				case CurrentDisplayMoneyMode.InGame:
					// In-game mode subtracts DynamicMoneyValue from the player's money; any mode
					// other than InGame and LastWin, including TotalBet, shows Player.Money.
					return Player.Money - DynamicMoneyValue;
				case CurrentDisplayMoneyMode.LastWin:
					return Player.LastWin;
				default:
					return (double)Player.Money;
			}
		}

		return 0;
	}

	protected virtual Color GetDisplayMoneyColor()
	{
		if (Player != null && !Player.Leave)
		{
			switch (CurrDisplayMoneyMode)
			{
				case CurrentDisplayMoneyMode.InGame:
					return DefaultColor;
				case CurrentDisplayMoneyMode.LastWin:
					return WinColor;
				default:
					return DefaultColor;
			}
		}

		return DefaultColor;
	}


	private void OnUpdateFriends()
	{
		if(ExtensionUINode.IsNotNULL(m_FriendStar))
		{
			m_FriendStar.gameObject.SetActive(Player.Info.IsFriend);
		}
	}
	#endregion
}
