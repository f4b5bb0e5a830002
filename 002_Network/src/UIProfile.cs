/*
 * Builds the player profile dialog and keeps its location line current. Create lays out an
 * optional window, a help strip, two side-by-side inner frames and a close button. The frames'
 * callbacks fill the left frame through CreateFirst (avatar, money, nickname, gift) and the right
 * frame through CreateSecond (a clipped, scrollable vertical list of account data, VIP toggle,
 * location, achievements). CreateSecond binds its edit-name button to m_Nick, which CreateFirst
 * sets. CreateSecond also caches m_Location and m_LocNode, which Update then polls against the
 * account so the button text is rewritten only when the location string changes.
 */
using UnityEngine;
using System;

public class UIProfile : UINode
{
	/// <summary>
	/// Draggable scroll content of the right column; set only when CreateSecond runs with a
	/// non-null player, so DoEnable checks it first.
	/// </summary>
	private UIDraggable m_Profile;

	/// <summary>
	/// Last location string shown on m_LocNode; Update compares against it to skip redundant text
	/// updates.
	/// </summary>
	private string m_Location = null;
	private UIButton m_LocNode = null;

	private UIPlayerNick m_Nick = null;

	/// <summary>
	/// Factory that attaches a new UIProfile under _Parent and lays it out; _CreateWindow false
	/// omits the dialog window background.
	/// </summary>
	public static UIProfile Create(UINode _Parent, string _ID, Rect _Rect, Action _CloseAction, bool _CreateWindow = true)
	{
		UIProfile profile = UITools.CreateObject<UIProfile>(_Parent, _ID);
		profile.Create(_Rect, _CloseAction, _CreateWindow);
		return profile;
	}

	public void Create(Rect _Rect, Action _CloseAction, bool _CreateWindow)
	{
		base.Create(_Rect);
		if(_CreateWindow)
		{
			UIUtils.CreateDialogWindow(this, "window", RectInLCS);
		}

		// Help strip sits 40 units in from the left and 12 units above the bottom edge, leaving 81
		// units of width for the close button side.
		UIUtils.CreateHelp(this, new Rect(RectInLCS.x + 40f, RectInLCS.yMax - 51f, RectInLCS.width - 121f, 39f), Language.Get("PROFILE_HELP_TITLE"));

		// Left frame: starts 21 units right of and 17 units below the dialog's top-left and is 318
		// wide; its height is the dialog height minus 75.
		UIUtils.CreateInnerFrame(this, new Rect(RectInLCS.x + 40f - 19f, RectInLCS.y + 53f - 36f, 318f, RectInLCS.height - 58f - 53f + 36f), delegate(Rect _RectAnother)
		{
			CreateFirst(this, "content1", _RectAnother);
		}, false);
		// Right frame begins after the left frame plus a 20-unit gap (x + 359) and takes the
		// remaining width (width - 378), matching the left frame's top and height.
		UIUtils.CreateInnerFrame(this, new Rect(RectInLCS.x + 40f + 318f + 20f - 19f, RectInLCS.y + 53f - 36f, RectInLCS.width - 40f - 318f - 20f, RectInLCS.height - 58f - 53f + 36f), delegate(Rect _RectAnother)
		{
			CreateSecond(this, "content2", _RectAnother);
		}, false);
		UIUtils.CreateDialogFrameButtonClose(this, RectInLCS, UIRender.GetStyle("dialog_button_close"), _CloseAction, false);
	}

	protected override void DoEnable()
	{
		base.DoEnable();
		// Re-enabling the dialog resets the draggable list's movement state, but only if the right
		// column was built.
		if(ExtensionUINode.IsNotNULL(m_Profile))
		{
			m_Profile.ResetMoves();
		}
	}

	public void Update()
	{
		// Polled state: nothing changes while the account has no info or before CreateSecond has
		// created the location button.
		PlayerInfo _PI = Account.instance.Info;
		if(_PI != null)
		{
			string location = _PI.Location;
			if(ExtensionUINode.IsNotNULL(m_LocNode) && m_Location != location)
			{
				m_Location = location;
				m_LocNode.Text = Location2String(location);
			}
		}
	}

	// Player
	private void CreateFirst(UINode _Group, string _ID, Rect _Rect)
	{
		PlayerInfo player = Account.instance.Info;
		// Without player info the left column stays empty.
		if(player == null) return;

		// Anchor for the centered 180-wide portrait column, 93 units below the frame top; for a
		// frame at x = 21 and 318 wide, offset.x = 21 + 69 = 90.
		Vector2 offset = new Vector2(_Rect.x + (_Rect.width - 180f) * 0.5f, _Rect.y + 93f);
		// The status bar spans the frame with 10-unit margins; the fifth argument is the column
		// centre relative to the frame (69 + 80 = 149 in the example above).
		UIPlayerStatus .Create(_Group, _ID + ".status"       , new Rect(_Rect.x  +  10f, _Rect.y +  10f, _Rect.width - 20f, 44f)       , player, offset.x + 80f - _Rect.x, true);
		UIImage        .Create(_Group, _ID + ".back"         , new Rect(offset.x       , offset.y          , 180f, 267f)                  , UIRender.GetStyle("profile_back"));
		UIPlayerAvatar .Create(_Group, "avatar"              , new Rect(offset.x       , offset.y +   43f  , 180f, 180f)                  , player, false);
		
		// Money strip directly under the avatar (43 + 180 = 223, plus 3); the two amount widgets
		// and the invisible button share this rect so a tap on the amount opens the chips store.
		Rect moneyFonSize = new Rect(offset.x, offset.y + 226f, 180f, 41f);
		UIPlayerAmount .Create(_Group, _ID + ".amount"       , moneyFonSize                                                             , player, UIRender.GetStyle("profile_money"), UIPlayerAmount.Compact);
		UIPlayerAmount .Create(_Group, _ID                   , moneyFonSize                                                             , player, UIRender.GetStyle("profile_money"), UIPlayerAmount.Compact);
		UIButton       .Create(_Group, _ID + ".amount_button", moneyFonSize                                                             , string.Empty                    , UIStyle.none                 , delegate { StatisticManager.LogUIButtonClick("button_addchips"); MenuStore.Instantiate(UIStore.PageType.Chips); }, null);
		
		// Kept in m_Nick so the edit-name button in CreateSecond can start editing on this
		// nickname widget.
		m_Nick = UIPlayerNick.Create(_Group, _ID + ".nick"   , new Rect(offset.x    , offset.y     , 180f, 41f)                  , player, UIRender.GetStyle("profile_name"), true); 
		UILabel .Create(_Group, _ID + ".label_edit_photo"    , new Rect(offset.x    , offset.y + 182f, 180f, 41f)                  , Language.Get("PROFILE_EDIT_PHOTO"), UIRender.GetStyle("profile_edit_photo"), false);
		// Transparent button over the avatar area, 180 square, that starts the avatar photo flow;
		// the label at +182 sits just below it.
		UIButton.Create(_Group, _ID + ".button_edit_photo"   , new Rect(offset.x    , offset.y + 42f , 180f, 180f)                  , string.Empty                    , UIStyle.none                 , GameManager.instance.CreateAvatarPhoto, null);

		// Gift icon overlaps the avatar's right edge; the inset is 61 in HD and 46 otherwise, so
		// the icon x is offset.x + 119 (HD) or + 134, and y is offset.y + 72 or + 87.
		UIPlayerGift gift = UIPlayerGift.Create(_Group, _ID + ".gift", new Rect(offset.x + 180f - (AppConfig.IS_HD ? 61 : 46), offset.y + 43f + 90f - (AppConfig.IS_HD ? 61 : 46), 92f, 92f)
			, new UIPlayerGift.PrefetchGift(() => { return player.Gift; })
			, delegate { UIDialogShop.Instantiate(null, new PlayerInfo[]{ player }, ShopClassType.Gift); }, false, true);
		if (AppConfig.IS_HD)
		{
			// In HD the 92-unit gift is scaled by 4/3 to about 122.7 units; the larger inset above
			// compensates for the bigger icon.
			gift.gameObject.transform.localScale = new Vector3(4f/3f,4f/3f,1f);
		}
	}

	private void CreateSecond(UINode _Group, string _ID, Rect _Rect)
	{
		PlayerInfo player = Account.instance.Info;
		// Without player info the right column is not built, so m_Profile and m_LocNode stay null
		// and DoEnable and Update skip their work.
		if(player == null) return;

		// Create draggable
		m_Profile = UIDraggable.Create(_Group, _ID, _Rect, new Vector2(0f, 1f), false);
		// Clipping keeps list rows drawn only inside the frame while scrolled.
		m_Profile.EnableAttribute(UIAttributeClipping.ID, true);
		// Every row below is appended to this vertical list in call order, so the order of the
		// Create calls is the on-screen row order; rows are created with y = 0.
		m_Profile.Movable = UILinkedList.Create(m_Profile, "movable", new Rect(0f, 0f, 0f, 0f), UILinkedList.Direction.Vertical);
		
		// Create logic parts
		UIScrollView.Create(_Group, "scroll_view", _Rect, m_Profile, UIScrollView.Oreintation.Vertical);

		// Spacer rows named "empty" only add vertical gaps of the given height.
		UINode.Create(m_Profile.Movable, "empty", new Rect(0f, 0f, _Rect.width, 20f), false);

		UIStyle keyStyle   = UIRender.GetStyle("profile_param_key");
		UIStyle valueStyle = UIRender.GetStyle("profile_param_value");
		// Copies are made so the lowered alignment and -12 content offset apply only to the login
		// row, not to the shared styles used by the data rows.
		UIStyle keyStyleNew   = new UIStyle(keyStyle);
		UIStyle valueStyleNew = new UIStyle(valueStyle);
		keyStyleNew  .Alignment = TextAnchor.LowerRight;
		valueStyleNew.Alignment = TextAnchor.LowerLeft;
		keyStyleNew  .ContentOffset.y = valueStyleNew.ContentOffset.y = -12f;

		// Row height of the data block is the larger of the two fonts.
		float fontSize = Mathf.Max(keyStyle.FontSize, valueStyle.FontSize);

		// Value columns start at x = right and are _Rect.width - title wide; for a 500-wide frame
		// that is 161 units, leaving room for the 170-wide buttons at width - 195.
		const float title = 339f;
		const float right = 119f;
		const float width = 100f;
		const float spaceLR = 10f;

		if(AppConfig.IS_TANGO == false)
		{
			// Create account type parameter
			UINode accountParams = UINode.Create(m_Profile.Movable, "sign", new Rect(0f, 0f, _Rect.width, Mathf.Max(fontSize, 52f)), false);
			// Login types not listed here get no login label, only the sign button.
			switch(Account.instance.LoginType)
			{
				case AccountType.Roulette:
				{
					UIText.Create(accountParams, "login_label", new Rect(spaceLR, 0f, width, accountParams.RectInLCS.height), Language.Get("PROFILE_LOGIN"), keyStyleNew);
					UIText.Create(accountParams, "login_value", new Rect(right, 0f, accountParams.RectInLCS.width - title, accountParams.RectInLCS.height), Account.instance.Login, valueStyleNew);
					break;
				}
				case AccountType.Guest:
				{
					UIText.Create(accountParams, "login_label", new Rect(spaceLR, 0f, width, accountParams.RectInLCS.height), Language.Get("PROFILE_LOGIN"), keyStyleNew);
					UIText.Create(accountParams, "login_value", new Rect(right, 0f, accountParams.RectInLCS.width - title, accountParams.RectInLCS.height), Language.Get("PROFILE_LOGIN_GUEST_TYPE"), valueStyleNew);
					break;
				}
				case AccountType.Facebook:
				case AccountType.Vk:
				case AccountType.Odnoklassniki:
				case AccountType.QQ:
				case AccountType.Yahoo:
				{
					UIText.Create(accountParams, "login_label", new Rect(spaceLR, 0f, width, accountParams.RectInLCS.height), Language.Get("PROFILE_LOGIN"), keyStyleNew);
					UIText.Create(accountParams, "login_value", new Rect(right, 0f, accountParams.RectInLCS.width - title, accountParams.RectInLCS.height), SocialManager.Instance.SocialName, valueStyleNew);
					break;
				}
			}


			// Sign button right-aligned in the login row, 25 units from the edge.
			UIButton.Create(accountParams, "button_guest", new Rect(accountParams.RectInLCS.width - 195f, 0f, 170f, 52f),
				MenuUtils.SignText(), UIRender.GetStyle("lite_profile_signin"), () => { MenuUtils.TryExitFromGame(); },
				UIButtonHoverModificator.DarkeningEffect);

			UINode.Create(m_Profile.Movable, "empty", new Rect(0f, 0f, _Rect.width, 20f), false);
			
			UIImage.Create(m_Profile.Movable, "rightColumnWidth", new Rect(0f, 0f, _Rect.width, 4f), UIRender.GetStyle("chat_block_separator"));
			UINode.Create(m_Profile.Movable, "empty", new Rect(0f, 0f, _Rect.width, spaceLR), false);
		}

		// Create main parameters
		UINode dataParams = UINode.Create(m_Profile.Movable, "data", new Rect(0f, 0f, _Rect.width, 0f), false);

		{
			float top = 0f;
			UIText     .Create(dataParams , "name_label",	   new Rect(spaceLR, top, width, fontSize), Language.Get("PROFILE_NAME")    , keyStyle);
			UIPlayerNick.Create(dataParams,"name_value",       new Rect(right, top, _Rect.width - title, fontSize)     ,    player,    valueStyle, false);

			// The 52-tall button is centred on the first row: with fontSize 40 its y is 20 - 26 =
			// -6. Binding m_Nick.BeginEditing reads m_Nick now, so CreateFirst must already have
			// run with a player, otherwise this throws.
			UIButton    .Create(dataParams, "button_edit_name", new Rect(dataParams.RectInLCS.width - 195f, top + fontSize / 2f - 26f, 170f, 52f),
				Language.Get("PROFILE_EDIT_NAME"), UIRender.GetStyle("lite_profile_edit_name"), m_Nick.BeginEditing, UIButtonHoverModificator.DarkeningEffect);

			// Each following row moves down by one fontSize.
			top += fontSize;
			UIText.Create(dataParams, "chips_label",   new Rect(spaceLR, top, width, fontSize), Language.Get("PROFILE_CHIPS")   , keyStyle);
			UIPlayerAmount.Create(dataParams ,  "chips_value",      new Rect(right, top, _Rect.width-title , fontSize)     ,    player  ,    valueStyle, UIPlayerAmount.Full);

			top += fontSize;
			UIText.Create(dataParams, "coins_label",   new Rect(spaceLR, top, width, fontSize), Language.Get("PROFILE_COINS")   , keyStyle);
			UIPlayerCoins.Create(dataParams,    "coins_value",      new Rect(right, top,  _Rect.width - title, fontSize)     ,   player   ,    valueStyle, UIPlayerCoins.Full);

			top += fontSize;
			UIText.Create(dataParams, "level_label",   new Rect(spaceLR, top, width, fontSize), Language.Get("PROFILE_LEVEL")   , keyStyle);
			UIPlayerLevel.Create(dataParams,         "level_value",      new Rect(right,top, _Rect.width - title, fontSize)     ,  player     ,    valueStyle);

			top += fontSize;
			string userId = Utility.GetConvertedUserID(player.ID.ToString());
			UIText.Create(dataParams, "id_label", new Rect(spaceLR, top, width, fontSize), "ID:", keyStyle);
			UIText.Create(dataParams, "id_value", new Rect(right, top, _Rect.width-title, fontSize), userId, valueStyle);
		}
		// dataParams was created with height 0; this sets its rect from the bounds of the rows
		// just added so the list reserves their space.
		dataParams.ApplyBoundChildRectToSelf();

		UINode.Create(this, "sdfsdf", new Rect(0, 0, 100, 100), false);
		
		UINode.Create(m_Profile.Movable, "empty", new Rect(0f, 0f, _Rect.width, 30f), false);
		
		if(Account.instance.EnableVip)
		{
			UINode vipSkin = UINode.Create(m_Profile.Movable, "vip_skin", new Rect(10, 0, _Rect.width - 20f, 52f), false);
			UIButton.Create(vipSkin, "vip_skin_button", vipSkin.RectInLCS, Language.Get("MAIN_FLOATING_VIP"), UIRender.GetStyle("menu_vip_skin_button"), GameManager.instance.SwitchVipSkin, UIButtonHoverModificator.DarkeningEffect);

			// With the 52-tall row, radius = 42, the toggle sits at width - 47 and 5 units from
			// the top, vertically centred.
			float radius = vipSkin.Rect.height - 10f;
			Rect rect = new Rect(vipSkin.RectInWCS.width - (radius + vipSkin.RectInWCS.height) * 0.5f, (vipSkin.RectInWCS.height - radius) * 0.5f, radius, radius);
			UIStyle style = new UIStyle(UIRender.GetStyle("vip_skin_toggle"));
			// Hover alpha is half the alpha of whichever state the toggle currently shows (Normal
			// when the VIP skin is on, Active when off).
			style.StateHover.ColorMask.a = Account.instance.EnableVipSkin ? style.StateNormal.ColorMask.a * 0.5f : style.StateActive.ColorMask.a * 0.5f;
			UIImage vipSkinToggleBackground = UIImage.Create(vipSkin, "vip_skin_toggle_background", rect, UIRender.GetStyle("vip_skin_toggle_background"));
			// The background shares the toggle's rect; ignoring events lets input reach the toggle
			// button created on top of it.
			vipSkinToggleBackground.IgnoreEvents = true;
			UIButton.Create(vipSkin, "vip_skin_toggle", rect, string.Empty, style, Account.instance.EnableVipSkin ? UIStyleStateType.Normal : UIStyleStateType.Active, GameManager.instance.SwitchVipSkin, UIButtonHoverModificator.DarkeningEffect);
			// The label names the action a tap would take, so it reads "off" while the skin is
			// enabled.
			UIText.Create(vipSkin, "vip_skin_label", new Rect(vipSkin.RectInLCS.width * 0.25f, 0f, vipSkin.RectInLCS.width * 0.5f, vipSkin.RectInLCS.height),
				Account.instance.EnableVipSkin ? Language.Get("TOGGLE_VIP_SKIN_OFF") : Language.Get("TOGGLE_VIP_SKIN_ON"), UIRender.GetStyle("menu_vip_skin_label"));
		}

		UINode.Create(m_Profile.Movable, "empty", new Rect(0f, 0f, _Rect.width, 3f), false);

		// Seeds the cache Update compares against, so the first poll does not rewrite unchanged
		// text.
		m_Location = player.Location;
		m_LocNode = UIButton.Create(m_Profile.Movable, "location", new Rect(10f, 0f, _Rect.width - 20f, 52f), Location2String(m_Location), UIRender.GetStyle("menu_page_button"), GameManager.instance.UpdateLocation, UIButtonHoverModificator.DarkeningEffect);

		UINode.Create(m_Profile.Movable, "empty", new Rect(0f, 0f, _Rect.width, 3f), false);

		Rect fullSize = new Rect(10f, 0f, _Rect.width - 20f, 0f);
		UIPlayerAchievement .Create(m_Profile.Movable, "achives"    , fullSize                               , player, 62f);
		UIPlayerProperty    .Create(m_Profile.Movable, "property"   , fullSize                               , player, null, UIPlayerProperty.Flag.Online, 62f, null);

		if (Account.instance.Info.IsModerator)
		{
			UIPlayerModerator   .Create(m_Profile.Movable, "moderator"  , fullSize                               , player);
		}

		UINode.Create(m_Profile.Movable, "empty", new Rect(0f, 0f, _Rect.width, spaceLR), false);
	}

	private string Location2String(string _Location)
	{
		// Null or empty locations are shown with the localized "unknown" text, then inserted into
		// the location template.
		if(string.IsNullOrEmpty(_Location)) _Location = Language.Get("PROFILE_LOCATION_UNKNOWN");
		return Utility.StringFormat(Language.Get("PROFILE_LOCATION_OF_PLAYER"), _Location);
	}
}
