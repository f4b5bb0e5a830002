/*
 * Builds and runs the main menu screen: a friend list and own-profile button on the left, a
 * central profile panel, and play-now, lobby and mini buttons on the right, all shifted down by
 * HorizontalOffsetForView. The central area shows an ad, the selected player's profile or, in
 * poker builds outside Odnoklassniki, a girl image, each wrapped in a FadeRegion. OnUpdateMenu
 * switches between the ad and the default view once the user has been idle for
 * RemoteConfig.AdsReturnTime seconds. SelectProfile cross-fades a new profile node over the old
 * one through the ChangeProfile coroutine, and StopChangeProfile finishes or cancels that fade.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Menu/Main")]
public class MenuMainSD : MenuMain
{
	private const float FADE_TIME = 0.3f;
	
	private FadeRegion m_Profile;
	/// <summary>
	/// Stays null unless OnCreateMenu creates the poker girl image; its null state decides whether
	/// the default view is the account profile or the girl image.
	/// </summary>
	private FadeRegion m_MainGirl;
	
	private UIPlayerProfileCompact m_ProfileView;
	private UIDraggable m_ProfileScroll;
	private UINode m_ProfileCur;
	/// <summary>
	/// Node fading out during a profile change; StopChangeProfile removes it.
	/// </summary>
	private UINode m_ProfileOld;
	/// <summary>
	/// Running ChangeProfile coroutine, kept so StopChangeProfile can stop it; null when no fade
	/// runs.
	/// </summary>
	private IEnumerator m_ProfileProcess;
	private UITooltip m_Tooltip;
	
	private UINode m_LobbyButton;
	
	protected override UINode LobbyCenterNode
	{
		get { return m_Profile.Root; }
	}
	
	protected override UINode LobbyButtonNode
	{
		get { return m_LobbyButton; }
	}
	
	private Rect CentralBannerRect
	{
		get { return new Rect(); }
	}
	
	private float HorizontalOffsetForView
	{
		// Centres the content vertically on tall screens: a height of 800 gives (800 - 640) * 0.5
		// + 95 = 175, and any height at or below 640 gives 95.
		get { return Mathf.Max(0f, RectInLCS.height - 640f) * 0.5f + 95f; }
	}
	
	private Vector2 TooltipPointer
	{
		// The sign-in tooltip points here: the mini-buttons container's x, and its y raised by
		// half its height less two margins. GetGroupForAd also compares banner edges against this
		// x.
		get { return new Vector2(m_MiniButtonsContainer.transform.localPosition.x, m_MiniButtonsContainer.transform.localPosition.y + m_MiniButtonsContainer.RectInLCS.height * 0.5f - m_MiniButtonsContainer.Margin * 2f); }
	}

	protected override void OnUpdateMenu()
	{
		base.OnUpdateMenu();
		
		// Seconds since the last user action; both view switches below wait until this exceeds
		// RemoteConfig.AdsReturnTime.
		float passTime = Time.time - m_LastActionTime;
		if (AdvertisingManager.instance.AdIsValid(AdvertisingManager.AdLocation.LOBBY, CENTRAL_BANNER_ID)){
			// Switching only while the ad area is inactive makes this happen once rather than on
			// every frame the ad is shown.
			if (!m_AdAreaWithFade.Root.gameObject.activeInHierarchy && passTime > RemoteConfig.AdsReturnTime){
				SwitchToAdView();
			}
		}
		else if (m_MainGirl != null && passTime > RemoteConfig.AdsReturnTime){
			// With no valid ad, the girl image comes back; without the girl, the profile already
			// on screen stays.
			SwitchToDefaultView();
		}
	}
	
	protected override void DoEnable()
	{
		base.DoEnable();
		if (m_ProfileScroll.IsNotNULL()){
			m_ProfileScroll.ResetMoves();
		}
	}
	
	protected override void DoDisable()
	{
		base.DoDisable();
		if (m_MainGirl != null){
			m_MainGirl.StopAnim(this);
		}
		if (m_Profile != null){
			m_Profile.StopAnim(this);
		}
		// Finishes any profile cross-fade at once so no half-faded node is left when the menu is
		// shown again.
		StopChangeProfile();
		// Resets to the default view, which is the account's own profile or the girl image when it
		// exists.
		if (m_MainGirl == null){
			SelectProfile(Account.instance.Info);
		}
		else{
			SwitchToDefaultView();
		}
		if (m_ProfileScroll.IsNotNULL()){
			m_ProfileScroll.ResetMoves();
		}
	}
	
	protected override void OnCreateMenu()
	{
		base.OnCreateMenu();
		
		float mainOffset = HorizontalOffsetForView;
		
		if (AppConfig.IS_POKER && !AppConfig.IS_ODNOKLASSNIKI) {
			UIStyle pokerMainStyle = UIRender.GetStyle("poker_girl_main");
			// Centres the sprite horizontally, then shifts it 10 left and 19 right, and aligns its
			// bottom with the menu's bottom edge.
			Rect girlRect = new Rect(RectInLCS.width / 2f - pokerMainStyle.SpriteSize.width * 0.5f - 10, RectInLCS.height - pokerMainStyle.SpriteSize.height, pokerMainStyle.SpriteSize.width, pokerMainStyle.SpriteSize.height);
			girlRect.x = girlRect.x + 17 + 2;
			m_MainGirl = new FadeRegion(UIImage.Create(m_GirlNode, "girl_main", girlRect, pokerMainStyle));
		}
		UIMenuProfile.Create(m_UnderAdNode, "main_profile", new Rect(14, mainOffset + 26, 279, 94), () => { SelectProfile(Account.instance.Info); });
		m_FriendList = UIMenuFriendList.Create(m_UnderAdNode, "friend_list", new Vector2(14, mainOffset + 131), 94, 3, 2, SelectProfile, SelectProfile, SelectProfile);
		// The panel fills the width between the left column and the right buttons: for a menu 1280
		// wide, that is 1280 - 325 - 345 = 610.
		m_Profile = new FadeRegion(UINode.Create(m_UnderAdNode, "profile_view", new Rect(320, HorizontalOffsetForView + 26, RectInLCS.width - 325 - 345, 509)));
		// Clipping keeps the scrolling profile content inside the panel frame.
		m_Profile.Root.EnableAttribute(UIAttributeClipping.ID, true);
		UIImage.Create(m_Profile.Root, "background", new Rect(0, 0, RectInLCS.width - 325 - 345, 509), UIRender.GetStyle("frame"));

		CreatePlayNowButton(mainOffset);
		CreateLobbyButton(mainOffset);

		m_MiniButtonsContainer = UIMiniButtonsSD.Create(m_UnderAdNode, "mini_buttons", new Rect(RectInLCS.width - 324, mainOffset + 344, 312, 184), 141, 10);
	}
	
	protected override void OnStartMenu()
	{
		base.OnStartMenu();
		if (m_MainGirl == null){
			SelectProfile(Account.instance.Info);
		}
		else{
			SwitchToDefaultView();
		}
	}
	
	/// <summary>
	/// Hides the ad and the girl and shows the profile panel. Unless that player is already shown,
	/// it builds a new profile node over the current one and cross-fades to it.
	/// </summary>
	private void SelectProfile(PlayerInfo _PlayerInfo)
	{
		HideAds();
		HideMainGirlImage();
		UnhideProfile();
		// The same player is already displayed, so only the visibility changes above apply.
		if (m_ProfileView.IsNotNULL() && m_ProfileView.Player == _PlayerInfo){
			return;
		}
		// Finishing any running fade first means at most two profile nodes exist: the one leaving
		// and the one arriving.
		StopChangeProfile();
		m_ProfileOld = m_ProfileCur;
		if (m_ProfileOld.IsNotNULL()){
			m_ProfileOld.IgnoreEvents = true;
		}
		m_ProfileCur = UINode.Create(m_Profile.Root, "root", m_Profile.Root.RectInLCS);
		m_ProfileCur.EnableAttribute(UIAttributeColor.ID, true);
		// The new node ignores input until StopChangeProfile turns input back on at the end of the
		// fade.
		m_ProfileCur.IgnoreEvents = true;
		m_ProfileScroll = UIDraggable.Create(m_ProfileCur, "profile_view", new Rect(12, 10, RectInLCS.width - 337 - 357, 489), new Vector2(0f, 1f), false);
		UIScrollView.Create(m_ProfileCur, "scroll_view", m_ProfileScroll.Rect, m_ProfileScroll, new Vector2(10, 0), UIScrollView.Oreintation.Vertical);
		m_ProfileView = UIPlayerProfileCompact.Create(m_ProfileScroll, "profile", m_ProfileScroll.RectInLCS, _PlayerInfo);
		m_ProfileScroll.Movable = m_ProfileView;
		// Coroutines only start on an active object; otherwise the swap completes at once with no
		// fade.
		if (gameObject.activeInHierarchy){
			StartCoroutine(m_ProfileProcess = ChangeProfile());
		}
		else{
			StopChangeProfile();
		}
	}
	
	/// <summary>
	/// Completes a profile change: removes the outgoing node, makes the current node fully opaque
	/// and interactive, and stops the coroutine. With no change in progress, it only reapplies full
	/// alpha and input to the current node.
	/// </summary>
	private void StopChangeProfile()
	{
		if (m_ProfileOld.IsNotNULL()){
			m_ProfileOld.Remove();
		}
		if (m_ProfileCur.IsNotNULL()){
			var curColor = m_ProfileCur.GetAttribute(UIAttributeColor.ID) as UIAttributeColor;
			curColor.Alpha = 1f;
			m_ProfileCur.IgnoreEvents = false;
		}
		if (m_ProfileProcess != null){
			StopCoroutine(m_ProfileProcess);
		}
		m_ProfileProcess = null;
	}
	
	private IEnumerator ChangeProfile()
	{
		Print.Log("Change profile animation");
		var oldColor = m_ProfileOld.IsNotNULL() ? m_ProfileOld.GetAttribute(UIAttributeColor.ID) as UIAttributeColor : null;
		var curColor = m_ProfileCur.IsNotNULL() ? m_ProfileCur.GetAttribute(UIAttributeColor.ID) as UIAttributeColor : null;
		var Phase = 0f;
		if (oldColor != null){
			oldColor.Alpha = 1f;
		}
		if (curColor != null){
			curColor.Alpha = 0f;
		}
		do{
			yield return null;
			if (this.IsNULL()){
				yield break;
			}
			// Each frame adds elapsed time over FADE_TIME: at 60 fps that is about 0.0167 / 0.3 ≈
			// 0.056, so the fade takes about 18 frames. Clamp01 makes Phase reach exactly 1, which
			// ends the loop.
			Phase = Mathf.Clamp01(Phase + Time.deltaTime / FADE_TIME);
			if (oldColor != null){
				oldColor.Alpha = 1f - Phase;
			}
			if (curColor != null){
				curColor.Alpha = Phase;
			}
		} while(Phase != 1f);
		StopChangeProfile();
	}
	
	protected override void SwitchToAdView()
	{
		if (this.IsNULL()){
			return;
		}
		
		UnhideAds();
		HideProfile();
		HideMainGirlImage();
	}

	protected override void SwitchToDefaultView()
	{
		if (this.IsNULL()){
			return;
		}
		HideAds();
		// Without the girl image, the default view is the profile panel; with it, the girl
		// replaces the profile.
		if (m_MainGirl == null){
			HideMainGirlImage();
			UnhideProfile();
		}
		else{
			HideProfile();
			UnhideMainGirlImage();
		}
	}
	
	private void HideProfile()
	{
		if (m_Profile != null){
			m_Profile.StartAnim(this, 0f);
		}
	}
	
	private void UnhideProfile()
	{
		if (m_Profile != null){
			m_Profile.StartAnim(this, 1f);
		}
	}
	
	private void HideMainGirlImage()
	{
		if (m_MainGirl != null){
			m_MainGirl.StartAnim(this, 0f);
		}
	}
	
	private void UnhideMainGirlImage()
	{
		if (m_MainGirl != null){
			m_MainGirl.StartAnim(this, 1f);
		}
	}
	
	protected override void CreateSignInTooltip(string _TooltipMessageID)
	{
		m_Tooltip = UITooltip.Create(m_TooltipNode, "tooltip", TooltipPointer, Language.Get("MAIN_SIGN_IN_TOOLTIP_TITLE"), UITooltip.TooltipType.RIGHT, UITooltip.Text(Language.Get(_TooltipMessageID)));
	}
	
	private void CreatePlayNowButton(float _MainOffset){
		UIStyle	iconStyle = null;
		UIStyle buttonStyle = null;
		// Blackjack reuses the poker button background, and any game not listed falls back to the
		// poker styles.
		switch (AppConfig.GAME_ID) {
		case GameID.BLACKJACK:
			iconStyle = UIRender.GetStyle("blackjack_button_play_now_icon");
			buttonStyle = UIRender.GetStyle("poker_play_now_button");
			break;
		case GameID.POKER:
			iconStyle = UIRender.GetStyle("poker_button_play_now_icon");
			buttonStyle = UIRender.GetStyle("poker_play_now_button");
			break;
		case GameID.ROULETTE:
			iconStyle = UIRender.GetStyle("button_play_now_icon");
			buttonStyle = UIRender.GetStyle("play_now_button");
			break;
		default:
			buttonStyle = UIRender.GetStyle("poker_play_now_button");
			iconStyle = UIRender.GetStyle("poker_button_play_now_icon");
			break;
		}

		m_PlayNowButton = UIButton.Create(
			m_UnderAdNode,
			"button_playnow",
			new Rect(RectInLCS.width - 319, _MainOffset + 26, 302, 141),
			true,
			true,
			false,
			Language.Get("MAIN_PLAY_NOW"),
			(_GroupNode) => {
				UIImage.Create(_GroupNode, "button_playnow_icon", _GroupNode.RectInLCS, iconStyle);
			},
			buttonStyle,
			PlayNow,
			UIButtonHoverModificator.AppearingEffect);
	}

	private void CreateLobbyButton(float _MainOffset){
		// Roulette and blackjack each get their own icon and every other game uses the poker icon;
		// only roulette has its own button background.
		UIStyle	iconStyle = AppConfig.IS_ROULETTE ?  UIRender.GetStyle("button_lobby_icon"):
						      AppConfig.IS_BLACKJACK ? UIRender.GetStyle("blackjack_button_lobby_icon"):
						      UIRender.GetStyle("poker_button_lobby_icon");

		UIStyle buttonStyle =  AppConfig.IS_ROULETTE ? UIRender.GetStyle("lobby_button"):
						       UIRender.GetStyle("poker_lobby_button");

		m_LobbyButton = UIButton.Create(
			m_UnderAdNode,
			"button_lobby",
			new Rect(RectInLCS.width - 319, _MainOffset + 189, 302, 141),
			true,
			true,
			false,
			Language.Get("MAIN_LOBBY"),
			(_GroupNode) => {
				UIImage.Create(_GroupNode, "button_lobby_icon", _GroupNode.RectInLCS, iconStyle);
			},
			buttonStyle, 
			() => {
				MenuLobby.Instantiate();
	        },
			UIButtonHoverModificator.AppearingEffect);
	}
	
	protected override UINode GetGroupForAd(Rect _BannerRect, string _PlaceID)
	{
		if (m_Tooltip.IsNotNULL()){
			// A banner reaching past the tooltip's x would overlap it, so the tooltip is dismissed
			// and the banner goes to the node drawn over tooltips.
			if (_BannerRect.xMax > TooltipPointer.x){
				m_Tooltip.Disappear();
			}
		}
		if (_BannerRect.xMax > TooltipPointer.x){
			return m_OverTooltipNode;
		}
		// The central banner goes into the fading ad area when it exists, so the view switches can
		// fade it; all other banners go to m_ToolTipBeforeAdNode.
		return (m_AdAreaWithFade != null) && (_PlaceID == CENTRAL_BANNER_ID) ? m_AdAreaWithFade.Root : m_ToolTipBeforeAdNode;
	}
}
