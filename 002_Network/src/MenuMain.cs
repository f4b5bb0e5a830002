/*
 * Drives the lobby main menu as one shared view. The static Instantiate overloads either build the
 * concrete view for the current game and HD or SD mode, or re-attach the existing view to the
 * top-left slot and reselect a player. Building runs Create, which sets up the layer nodes,
 * resolves m_CrtMenuPromise, then runs the start-up tooltip check and refreshes the friend list.
 * Attaching the view queues an ad request on that promise, and its callbacks place banners and
 * fade the ad area through FadeRegion. Each frame, OnUpdateMenu tracks idle time to decide when to
 * show the play-now tutorial.
 */
using Promises;
using UnityEngine;

public abstract class MenuMain : MenuBase
{
    public static void Instantiate()
    {
        Instantiate(true);
    }

    public static void Instantiate(bool _Switch)
    {
        Instantiate(null, _Switch);
    }

    /// <summary>
    /// Removes the current panel first, then either builds or reuses the shared instance depending
    /// on whether one is cached.
    /// </summary>
    public static void Instantiate(PlayerInfo _Selected, bool _Switch = true) 
    {
        GoogleAnalitics.TrackScreen("MenuMain");
        RemovePanel();

        // In HD mode only blackjack builds a view; roulette, poker and unknown games leave the
        // instance null, so Create is skipped.
        if (m_MenuInstance.IsNULL())
		{
            if (AppConfig.IS_HD)
            {

                switch (AppConfig.GAME_ID)
                {
                    case GameID.ROULETTE:
                        break;
                    case GameID.POKER:
                        break;
                    case GameID.BLACKJACK:
                        m_MenuInstance = MenuUtils.CreateAndAttachView<MenuMainHDBlackjack>(MultiviewSlot.TopLeft, _Switch);
                        break;
                    default:
                        Print.LogError("Unknown project!");
                        break;
                }
            }
            else
            {
                m_MenuInstance = MenuUtils.CreateAndAttachView<MenuMainSD>(MultiviewSlot.TopLeft, _Switch);
            }

            if (m_MenuInstance.IsNotNULL())
            { 
                m_MenuInstance.Create(_Selected);
            }
		}
		else
		{
			// A cached view is re-attached and only receives the new selection through Select, so
			// its nodes are not rebuilt.
			MenuUtils.AttachView(MultiviewSlot.TopLeft, m_MenuInstance, _Switch);
			m_MenuInstance.Select(_Selected);
        }
        
    }

    /// <summary>
    /// Every attach queues an ad request; it waits on the creation promise, so banner metrics are
    /// measured only after the layout exists.
    /// </summary>
    public override void OnAttachView(MultiviewSlot _Slot, UINode _Node)
    {
        base.OnAttachView(_Slot, _Node);
        if (this.IsNotNULL())
        {
            InitAdRequest();
        }
    }

    /// <summary>
    /// Removes any visible play-now tutorial so it does not stay on screen after the view is
    /// detached.
    /// </summary>
    public override void OnDetachView()
    {
        base.OnDetachView();

        if (this.IsNotNULL())
        {
            if (m_PlayNowTutorial.IsNotNULL())
            {
                m_PlayNowTutorial.Remove();
            } 
        } 
        
    }

    /// <summary>
    /// Removes the shared view if one exists; the static reference itself is not cleared here.
    /// </summary>
    public static void DestroyInstance()
    {
        if (m_MenuInstance.IsNotNULL())
        {
            m_MenuInstance.Remove();
        }
    }

    protected const string CENTRAL_BANNER_ID = "lobby_center";

    private const float FADE_TIME = 0.3f;
    private const float PLAYNOW_TUTORIAL_DELAY = 5f;
    /// <summary>
    /// Shared by all Instantiate calls, so repeated entries into the lobby reuse one view instead
    /// of rebuilding it.
    /// </summary>
    private static MenuMain m_MenuInstance = null;
    private UINode LobbyFriendsNode { get { return m_FriendList; } }

    /// <summary>
    /// Resolved in Create after OnCreateMenu; InitAdRequest hangs its ad request on it.
    /// </summary>
    private Deferred m_CrtMenuPromise = new Deferred();
    public override UIMenuBar.MenuKind MenuKind { get { return UIMenuBar.MenuKind.Main; } }

    protected abstract UINode LobbyCenterNode { get; }
    protected abstract UINode LobbyButtonNode { get; }

    protected FadeRegion m_AdAreaWithFade = null;
	protected UINode m_UnderAdNode = null;

    protected UINode m_TooltipNode = null; 
	protected UINode m_GirlNode = null;
	protected UINode m_OverTooltipNode = null;
	protected UIMenuFriendList m_FriendList = null;
	protected UIMiniButtons m_MiniButtonsContainer = null;

	protected UINode m_ToolTipBeforeAdNode = null;
	protected UINode m_AdNode = null;
	protected UINode m_ToolTipAfterAdNode = null;

    /// <summary>
    /// Static, so the 120-second sign-in tooltip limit in OnStartMenu holds across instances; the
    /// large negative start lets the first check pass, e.g. at Time.time 0 the gap is 1000, which
    /// is at least 120.
    /// </summary>
    private static float m_TooltipTimer = -1000.0f;
	private System.Collections.Generic.List<UINode> m_bannerNodes = null;

    /// <summary>
    /// True only outside the top-right slot, while the tutorial is still wanted, none is active,
    /// and no dialog is open.
    /// </summary>
    protected bool ShowTutorial { get { if (MultiviewManager.instance.CurrentSlot == MultiviewSlot.TopRight) { return false; } return UIPlayNowTutorial.NeedToShow && (m_PlayNowTutorial.IsNULL() || !m_PlayNowTutorial.IsActiveSelf) && !DialogManager.instance.IsAnyDialogActive; } }

    private float m_PlayNowTipStartTime = 0.0f;

    private bool m_InvokingPlayNowTipHasStarted = false;

    private UIPlayNowTutorial m_PlayNowTutorial = null;

    protected UIButton m_PlayNowButton = null;

    /// <summary>
    /// Time of the last held mouse button or open on-screen keyboard; it is the idle reference for
    /// the tutorial delay.
    /// </summary>
    protected float m_LastActionTime;
    
    /// <summary>
    /// Stops any running fade so its coroutine does not outlive the disabled view, and resets the
    /// tutorial wait so it starts over when updates resume.
    /// </summary>
    protected override void DoDisable()
    {
        base.DoDisable();

        if (m_AdAreaWithFade != null)
        {
            m_AdAreaWithFade.StopAnim(this);
        }
        m_InvokingPlayNowTipHasStarted = false;
    }

    /// <summary>
    /// Fades a node's alpha with a coroutine run on a caller-supplied MonoBehaviour; Target holds
    /// the latest requested alpha, and StopAnim snaps to it and hides the node when it is 0.
    /// </summary>
    protected class FadeRegion
	{
		public FadeRegion(UINode _Root)
		{
			// -1 lies outside the 0 to 1 alpha range, so the first StartAnim call never matches
			// Target and is never skipped.
			Target = -1.0f;
			Root = _Root;
            Root.EnableAttribute(Attribute = new UIAttributeColor(Root));
		}

		public UINode Root { get; private set; }

        private float Target { get; set; }
		private System.Collections.IEnumerator Process { get; set; }
		private UIAttributeColor Attribute { get; set; }

		public void StartAnim(MonoBehaviour _Controller, float _Target)
		{
			if (_Controller == null || Root.IsNULL()) { return; }
			// A repeated request for the current target is ignored, so a fade already running is
			// not restarted.
			if (_Target == Target) { return; }
            
            // The root is activated first so that a fade-in from a hidden state is visible.
            Root.gameObject.SetActive(true);
			if (Process != null) { _Controller.StopCoroutine(Process); }
			Process = null;

			// A coroutine cannot start on an inactive object, so in that case the target alpha is
			// applied at once without animation.
			if (_Controller.gameObject.activeInHierarchy)
			{ _Controller.StartCoroutine(Process = AnimCoroutine(_Controller, _Target)); }
			else
			{
				Target = _Target;
				StopAnim(_Controller);
			}
		}

		public void StopAnim(MonoBehaviour _Controller)
		{
			if (_Controller == null || Root.IsNULL()) { return; }
			if (Process != null) { _Controller.StopCoroutine(Process); }
			Process = null;

			if (Attribute != null)
			{ Attribute.Alpha = Target; }
			// Only a fully transparent target deactivates the root; any non-zero target keeps it
			// active.
			Root.gameObject.SetActive(Target != 0.0f);
		}

		private System.Collections.IEnumerator AnimCoroutine(MonoBehaviour _Controller, float _Target)
		{
			Target = _Target;
            if (Root.IsNotNULL())
            {
                Print.Log("Start fade region " + Root.name + " animation to " + _Target);

                do
                {
                    yield return null;
                    if (_Controller == null) { yield break; }
                    // Moves alpha toward Target by deltaTime/FADE_TIME per frame, so a full fade
                    // takes about 0.3 s; at 60 fps each step is about 0.0167/0.3 ≈ 0.056. The
                    // targets used here are 0 and 1, which the clamp reaches exactly, ending the
                    // loop.
                    Attribute.Alpha = Mathf.Clamp01(Attribute.Alpha + Mathf.Sign(Target - Attribute.Alpha) * Time.deltaTime / FADE_TIME);
                }
                while (Attribute.Alpha != Target);
                StopAnim(_Controller);
            }
		}
	}

	/// <summary>
	/// Order matters: nodes are built first, then resolving the promise releases any queued ad
	/// request, then the start-up checks run against those nodes.
	/// </summary>
	private void Create(PlayerInfo _Selected)
	{
		OnCreateMenu(_Selected);
        m_CrtMenuPromise.Success();
        OnStartMenu();
	}
	
    protected virtual void Select(PlayerInfo _Selected)
    {}

    protected virtual void OnCreateMenu(PlayerInfo _Selected)
    {
        OnCreateMenu();
    }

    /// <summary>
    /// Builds the layers subclasses draw into: the ad view sits under m_AdNode inside a FadeRegion,
    /// tooltip layers sit under their own nodes, and m_UnderAdNode is the parent for regular lobby
    /// content.
    /// </summary>
    protected override void OnCreateMenu()
	{
        base.OnCreateMenu();
		m_AdNode = UINode.Create(this, "ad_node", RectInLCS);
        m_ToolTipAfterAdNode = UINode.Create(this, "tooltip_after_ad_node", RectInLCS);
        m_ToolTipBeforeAdNode = UINode.Create(this, "tooltip_before_ad_node", RectInLCS);
        m_GirlNode = UINode.Create(m_BeforeAdNode, "girl_node", new Rect(0, 0, 0, 0));
        
        m_UnderAdNode = m_BeforeAdNode;
        m_AdAreaWithFade = new FadeRegion(UINode.Create(m_AdNode, "ad_view", new Rect(0.0f, 0.0f, RectInLCS.width, RectInLCS.height)));
        
        m_TooltipNode = UINode.Create(m_ToolTipAfterAdNode, "tooltip_layer_node", m_ToolTipAfterAdNode.RectInLCS);
        m_OverTooltipNode = UINode.Create(m_ToolTipBeforeAdNode, "overtooltip_layer_node", m_ToolTipBeforeAdNode.RectInLCS);
    }

	protected virtual void OnStartMenu()
	{
		// For guests, runs at most once per 120 seconds and restarts the timer even when no
		// tooltip follows. Logins 6 to 10 pick the first message, 11 to 15 the second, and above
		// 15 the third; e.g. 12 logins pick MAIN_SIGN_IN_TOOLTIP_MESSAGE2, and 5 or fewer show
		// nothing.
		if (Account.instance.LoginType == AccountType.Guest && Time.time - m_TooltipTimer >= 120)
		{
			m_TooltipTimer = Time.time;
            int loginCounter = Account.instance.LoginCounter;

            // When this test flag hides the sign-in minibutton, the count of logins after level 10
            // is used instead.
            if (Account.instance.ABTest != null && Account.instance.ABTest.HideSigninMinibutton)
            {
                loginCounter = Account.instance.LoginCounterAfter10Lvl;
            }

			if (loginCounter > 5 && m_MiniButtonsContainer.IsSigninFirst)
			{
				string messageID;

				if (loginCounter <= 10)
				{
					messageID = "MAIN_SIGN_IN_TOOLTIP_MESSAGE";
				}
				else if (loginCounter <= 15)
				{
					messageID = "MAIN_SIGN_IN_TOOLTIP_MESSAGE2";
				}
				else
				{
					messageID = "MAIN_SIGN_IN_TOOLTIP_MESSAGE3";
				}
				
				CreateSignInTooltip(messageID);
			}
		}
        
        // The friend list is refreshed on every start, not only when it is first created.
        if (m_FriendList.IsNotNULL())
        {
            m_FriendList.UpdateFriendList();
        }
    }

	protected abstract void CreateSignInTooltip(string _TooltipMessageID);
	
	protected abstract UINode GetGroupForAd(Rect _BannerRect, string _PlaceID);

	protected abstract void SwitchToAdView();
	protected abstract void SwitchToDefaultView();

	/// <summary>
	/// A fade to 0 ends with the ad area deactivated.
	/// </summary>
	protected void HideAds()
	{
        if (m_AdAreaWithFade != null)
        {
            m_AdAreaWithFade.StartAnim(this, 0.0f);
        };
	}
	protected void UnhideAds()
	{
        if (m_AdAreaWithFade != null)
        {
            m_AdAreaWithFade.StartAnim(this, 1.0f);
        }
	}

	/// <summary>
	/// Removes the tutorial and marks it as no longer needed before handing off. The callback
	/// re-enters the main menu unless multiview is enabled and set to mode 2.
	/// </summary>
	protected void PlayNow()
	{
		StatisticManager.LogUIButtonClick("button_playnow");
        System.Action callback = () =>
        {
            if (!Account.instance.EnableMultiview || AppConfig.MULTIVIEW_MODE != Project.MultiviewMode.Mode2)
            {
                Instantiate();
            }
        };

        if (m_PlayNowTutorial.IsNotNULL())
        {
            m_PlayNowTutorial.Remove();
        }
        UIPlayNowTutorial.NeedToShow = false;

        TableManager.instance.PlayNow(callback);
	}
	
	private void RemoveBanners()
	{
		// The list is null until the first ad view has been created.
		if (m_bannerNodes == null) { return; }
		foreach (UINode banner in m_bannerNodes)
		{ banner.Remove(); }
	}

    protected override void OnUpdateMenu()
    {
        base.OnUpdateMenu();

        // A held mouse button or an open keyboard counts as activity and postpones the tutorial.
        if (Input.GetMouseButton(0) || UIKeyboard.Instance.Done == false)
        {
            m_LastActionTime = Time.time;
        }

        if (ShowTutorial == true)
        {
            if (m_InvokingPlayNowTipHasStarted == false)
            {
                m_InvokingPlayNowTipHasStarted = true;
                m_PlayNowTipStartTime = Time.time;
            }

            // Both 5-second conditions must hold; e.g. if the wait starts at 10 s and the last
            // input was at 13 s, the tutorial appears after 18 s.
            if (Time.time - m_PlayNowTipStartTime > 5.0f && Time.time - m_LastActionTime > 5.0f)
            {
                ShowPlayNowTutorial();
            }
        }
        else
        {
            if (m_InvokingPlayNowTipHasStarted)
            {
                m_InvokingPlayNowTipHasStarted = false;
            }
        } 
    }

    private void ShowPlayNowTutorial()
    {
        // Abandons the attempt if the view is gone, has no play-now button, or is not in the
        // current slot; clearing the flag makes the next update restart the 5-second wait.
        if (this.IsNULL() || m_PlayNowButton.IsNULL() || (MultiviewManager.instance.GetSlotByView(this) != MultiviewManager.instance.CurrentSlot))
        {
            m_InvokingPlayNowTipHasStarted = false;
            return;
        }

        m_PlayNowTutorial = UIPlayNowTutorial.Create(m_OverTooltipNode, m_PlayNowButton);
        // Once shown, the tutorial is marked as no longer needed, so ShowTutorial stays false
        // afterwards.
        UIPlayNowTutorial.NeedToShow = false;
    }

    /// <summary>
    /// When the ad request calls back, older banners are removed before new ones are created.
    /// GetGroupForAd picks each banner's parent, and the two place-ID callbacks switch the SD
    /// layout only for the central lobby banner.
    /// </summary>
    protected void InitAdRequest()
    {
        m_CrtMenuPromise.OnSuccess(delegate() 
        {
            AdvertisingManager.instance.RequestNewAd(AdvertisingManager.AdLocation.LOBBY, GetBannerMetrics(), 
            delegate()
            {
                if (this.IsNotNULL() && m_AdAreaWithFade != null && m_AdAreaWithFade.Root.IsNotNULL())
                {
                    RemoveBanners();
                    m_bannerNodes = AdvertisingManager.instance.CreateAdView(GetGroupForAd, UICamera.viewPort, AdvertisingManager.AdLocation.LOBBY,
                        delegate(string _PlaceID)
                        {
                            if (this.IsNotNULL() && _PlaceID == CENTRAL_BANNER_ID && !AppConfig.IS_HD)
                            {
                                SwitchToAdView();
                            }
                        },
                        delegate(string _PlaceID)
                        {
                            if (this.IsNotNULL() && _PlaceID == CENTRAL_BANNER_ID && !AppConfig.IS_HD)
                            {
                                SwitchToDefaultView();
                            }
                        });
                }
            });
        });
    }

    /// <summary>
    /// Reports each lobby area that exists as a rectangle relative to this view, found by
    /// subtracting this view's world position; e.g. a center node at world (300, 120) in a view at
    /// (50, 20) gives (250, 100). Missing nodes are skipped.
    /// </summary>
    private System.Collections.Generic.List<AdvertisingManager.BannerMetrics> GetBannerMetrics()
    {
        System.Collections.Generic.List<AdvertisingManager.BannerMetrics> metrics = new System.Collections.Generic.List<AdvertisingManager.BannerMetrics>();
        if (this.LobbyCenterNode.IsNotNULL())
        {
            metrics.Add(new AdvertisingManager.BannerMetrics(new Rect(LobbyCenterNode.RectInWCS.x - RectInWCS.x, LobbyCenterNode.RectInWCS.y - RectInWCS.y, LobbyCenterNode.RectInWCS.width, LobbyCenterNode.RectInWCS.height), "lobby_center_rect"));
        }
        if (LobbyFriendsNode.IsNotNULL())
        {
            metrics.Add(new AdvertisingManager.BannerMetrics(new Rect(LobbyFriendsNode.RectInWCS.x - RectInWCS.x, LobbyFriendsNode.RectInWCS.y - RectInWCS.y, LobbyFriendsNode.RectInWCS.width, LobbyFriendsNode.RectInWCS.height), "lobby_friends_rect"));
        }
        if (this.LobbyButtonNode.IsNotNULL())
        {
            metrics.Add(new AdvertisingManager.BannerMetrics(new Rect(LobbyButtonNode.RectInWCS.x - RectInWCS.x, LobbyButtonNode.RectInWCS.y - RectInWCS.y, LobbyButtonNode.RectInWCS.width, LobbyButtonNode.RectInWCS.height), "lobby_button_second_rect")); 
        }
        return metrics;
    }

    /// <summary>
    /// Shows at most one dialog per enable, checked in priority order: marathon bonus, then
    /// push-notification prompt, then social login reward.
    /// </summary>
    protected override void OnEnableView()
    {
        base.OnEnableView();
        if (Account.instance != null)
        {
            if (Account.instance.MarathonDailyBonus.CanShow == true)
            {
                UIDialogMarathonBonus.Instantiate(true);
            }
            else if (Account.instance.EnableNotificaitonInfo.CanShowMainMenu)
            {
                UIDialogEnablePushNotifications.Instantiate();
            }
            else if (Account.instance.SocialLoginRewardInfo.CanShow)
            {
                UIDialogSocialLoginReward.Instantiate();
            }
        }
    }
}
