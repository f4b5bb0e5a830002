/*
 * Shows a compact, vertically stacked profile for one player: status, summary, level and location
 * rows, account buttons, action buttons, tables, achievements, properties and moderator tools.
 * Create builds every child once. The level, location and action rows start as empty placeholder
 * groups that UpdateLevel, UpdateLocation and UpdateActions fill. These run forced right after
 * creation and then every frame from Update, and each rebuilds its group only when its tracked
 * value (level, location text, friend flag) has changed since the last build. Most buttons call
 * the optional m_Action after doing their own work.
 */
using UnityEngine;

public class UIPlayerProfileCompact : UILinkedList
{
    private PlayerInfo m_Player;
    /// <summary>
    /// Optional callback run after most button actions and after sign-in or sign-out. It may be
    /// null, so it is checked before each call.
    /// </summary>
    private System.Action m_Action;
    
    /// <summary>
    /// m_Location, m_Level and m_IsFriend hold the values last rendered into their groups, and the
    /// Update* methods compare against them to skip rebuilds.
    /// </summary>
    private string m_Location;
    private UINode m_LocationGroup;
    private int m_Level;
    /// <summary>
    /// Created only for the own account. For other players it stays null and UpdateLevel returns at
    /// once.
    /// </summary>
    private UINode m_LevelGroup;
    private bool m_IsFriend;
    private UINode m_ActionsGroup;

    public PlayerInfo Player { get { return m_Player; } }

    public static UIPlayerProfileCompact Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, System.Action _Action = null)
    {
        UIPlayerProfileCompact _node = UITools.CreateObject<UIPlayerProfileCompact>(_Group, _ID);
        _node.Create(_Rect, _Profile, _Action);
        return _node;
    }

    /// <summary>
    /// Unity calls this each frame to poll the player for changes. With no player nothing was
    /// built, so nothing is polled.
    /// </summary>
    private void Update()
    {
        if (m_Player == null)
            return;

        UpdateLocation();
        UpdateLevel();
        UpdateActions();
    }

    /// <summary>
    /// This sets m_Player, so Update does nothing until it has run. The forced updates at the end
    /// are needed because the tracked fields start at null, 0 and false. Without the force, a
    /// non-friend player would match m_IsFriend = false and never get action buttons.
    /// </summary>
    public void Create(Rect _Rect, PlayerInfo _Player, System.Action _Action = null)
    {
        Create(_Rect, UILinkedList.Direction.Vertical);

        m_Player = _Player;
        m_Action = _Action; 

        // With a null player the list stays empty.
        if (m_Player != null)
        {
            CreateDescrNode();
            CreateAchivesNode();
            CreatePropertyNode();
            if (Account.instance.Info.IsModerator)
                CreateModeratorNode();

            UpdateLocation(true);
            UpdateLevel(true);
            UpdateActions(true);
        }
    }

    private void CreateDescrNode()
    {
        UIPlayerStatus.Create(this, "status", new Rect(0f, 0f, RectInLCS.width, 0f), m_Player, 47f, true);

        // The own account shows coins in the summary and its level in a separate row below. Other
        // players show their level in the summary and get no level row.
        PlayerInfo.PropertyFlag _flag = PlayerInfo.PropertyFlag.Nick | PlayerInfo.PropertyFlag.Amount;
        if (m_Player.IsAccount)
            _flag |= PlayerInfo.PropertyFlag.Coins;
        else
            _flag |= PlayerInfo.PropertyFlag.Level;

        UIPlayerProfileLite.Create(this, "lite_profile", new Rect(0f, 0f, RectInLCS.width, 94f), m_Player, _flag, 0f);
        CreateEmptyNode(10f);

        // The level and location groups start with a zero rect and no children. They hold their
        // place in the list until the Update* methods set their content and height.
        if (m_Player.IsAccount)
            m_LevelGroup = UINode.Create(this, "level", new Rect(0f, 0f, 0f, 0f), false);
        m_LocationGroup = UINode.Create(this, "location", new Rect(0f, 0f, 0f, 0f), false);
        CreateEmptyNode(4f);

        if (m_Player.IsAccount)
        {
            UIButton.Create(this, "button_settings", new Rect(0f, 0f, RectInLCS.width, 52f),
                Language.Get("MAIN_PROFILE"), UIRender.GetStyle("lite_profile_settings"),
                delegate
                {
                    MenuProfile.Instantiate(null);
                }, UIButtonHoverModificator.DarkeningEffect);
            CreateEmptyNode(3f);

            // Outside the Tango build, the own account gets a sign-in or sign-out button by login
            // type. Roulette and Facebook show sign-out and Guest shows sign-in, and all three try
            // to leave the game, then call m_Action. Other login types get no button but still the
            // 10-unit spacer.
            if (!AppConfig.IS_TANGO)
            {
                switch (Account.instance.LoginType)
                {
                    case AccountType.Roulette:
                        UIButton.Create(this, "button_roulette", new Rect(0f, 0f, RectInLCS.width, 52f),
                            Language.Get("MENU_BASE_SIGNOUT"), UIRender.GetStyle("lite_profile_signin"),
                            delegate
                            {
                                MenuUtils.TryExitFromGame();
                                if (m_Action != null)
                                    m_Action();
                            }, UIButtonHoverModificator.DarkeningEffect); break;
                    case AccountType.Guest:
                        UIButton.Create(this, "button_guest", new Rect(0f, 0f, RectInLCS.width, 52f),
                            Language.Get("MENU_BASE_SIGNIN"), UIRender.GetStyle("lite_profile_signin"),
                            delegate
                            {
                                MenuUtils.TryExitFromGame();
                                if (m_Action != null)
                                    m_Action();
                            }, UIButtonHoverModificator.DarkeningEffect); break;
                    case AccountType.Facebook:
                        UIButton.Create(this, "button_facebook", new Rect(0f, 0f, RectInLCS.width, 52f),
                            Language.Get("MENU_BASE_SIGNOUT"), UIRender.GetStyle("lite_profile_outfb"),
                            delegate
                            {
                                MenuUtils.TryExitFromGame();
                                if (m_Action != null)
                                    m_Action();
                            }, UIButtonHoverModificator.DarkeningEffect); break;
                }
                CreateEmptyNode(10f);
            }
        }
        
        // Placeholder for the action buttons, filled and sized by UpdateActions.
        m_ActionsGroup = UINode.Create(this, "actions", new Rect(0f, 0f, 0f, 0f), false);
        CreateEmptyNode(10f);

        // The tables list gets m_Action as its callback too.
        UIPlayerTables.Create(this, "tables", new Rect(0, 0, RectInLCS.width, 0), m_Player, m_Action);
    }

    private void CreatePropertyNode()
    {
        // Only front properties are shown here, and no table is passed.
        UIPlayerProperty.Create(this, "property", new Rect(0f, 0f, RectInLCS.width, 0f), m_Player, null, UIPlayerProperty.Flag.Front, 62f);
    }

    private void CreateAchivesNode()
    {
        UIPlayerAchievement.Create(this, "achievements", new Rect(0, 0, RectInLCS.width, 0), m_Player, 62);
    }

    private void CreateModeratorNode()
    {
        UIPlayerModerator.Create(this, "moderator", new Rect(0f, 0f, RectInLCS.width, 0), m_Player);
    }

    /// <summary>
    /// A vertical spacer: a zero-width node of the given height.
    /// </summary>
    private void CreateEmptyNode(float _Height)
    {
        UINode.Create(this, "null", new Rect(0f, 0f, 0f, _Height), false);
    }

    /// <summary>
    /// Rebuilds the location row when the text has changed or when forced. An empty or null
    /// location leaves the group with no children and a zero rect, which collapses the row.
    /// </summary>
    private void UpdateLocation(bool _Force = false)
    {
        if (ExtensionUINode.IsNULL(m_LocationGroup))
            return;

        string _location = m_Player.Location;
        if (_location == m_Location && !_Force)
            return;

        m_Location = _location;

        m_LocationGroup.RemoveAllNodes();
        m_LocationGroup.RectInLCS = new Rect(0, 0, 0, 0);
        if (!string.IsNullOrEmpty(m_Location))
        {
            UIStyle _styleKey = UIRender.GetStyle("menu_friend_info_level_key");
            UIStyle _styleValue = UIRender.GetStyle("menu_friend_info_level_value");
            // The row has a 95-wide key column and a value column from 105 (a 10 gap) to the full
            // width. Both texts wrap, and the row takes the taller height. E.g. a key 20 high and
            // a value 36 high after wrapping give a 36-high row.
            float _keyHeight = _styleKey.CalcHeight(Language.Get("PROFILE_LOCATION"), 95f, true);
            float _valueHeight = _styleValue.CalcHeight(m_Location, RectInLCS.width - 105f, true);
            float _itemHeight = Mathf.Max(_keyHeight, _valueHeight);
            UIText.Create(m_LocationGroup, "key", new Rect(0, 0, 95f, _itemHeight), Language.Get("PROFILE_LOCATION"), _styleKey);
            UIText.Create(m_LocationGroup, "val", new Rect(105f, 0f, RectInLCS.width - 105f, _itemHeight), m_Location, _styleValue);

            m_LocationGroup.RectInLCS = new Rect(0, 0, RectInLCS.width, _itemHeight);
        }
    }

    private void UpdateLevel(bool _Force = false)
    {
        if (ExtensionUINode.IsNULL(m_LevelGroup))
            return;

        // Checked against the last rendered level. Unlike location there is no empty case, so once
        // built the row always has content.
        if (m_Level == m_Player.Level && !_Force)
            return;

        m_Level = m_Player.Level;

        m_LevelGroup.RemoveAllNodes();
        UIStyle _styleKey = UIRender.GetStyle("menu_friend_info_level_key");
        UIStyle _styleValue = UIRender.GetStyle("menu_friend_info_level_value");
        // Formats with the "N" numeric format and Utility.CurrencyFormatInfo, so group separators
        // and decimals follow that format object.
        string _levelText = m_Level.ToString("N", Utility.CurrencyFormatInfo);
        float _keyHeight = _styleKey.CalcHeight(Language.Get("PROFILE_LEVEL"), 95f, true);
        float _valueHeight = _styleValue.CalcHeight(_levelText, RectInLCS.width - 105f, true);
        float _itemHeight = Mathf.Max(_keyHeight, _valueHeight);
        UIText.Create(m_LevelGroup, "key", new Rect(0, 0, 95f, _itemHeight), Language.Get("PROFILE_LEVEL"), _styleKey);
        UIText.Create(m_LevelGroup, "val", new Rect(105f, 0f, RectInLCS.width - 105f, _itemHeight), _levelText, _styleValue);

        m_LevelGroup.RectInLCS = new Rect(0, 0, RectInLCS.width, _itemHeight);
    }

    /// <summary>
    /// Rebuilds the action buttons only when the friend flag changes or when forced. A change to
    /// the gift or chip-sending settings alone doesn't trigger a rebuild. Buttons are 64x64 with 5
    /// gaps and are placed left to right from an offset that centres their total width.
    /// </summary>
    private void UpdateActions(bool _Force = false)
    {
        if (ExtensionUINode.IsNULL(m_ActionsGroup))
            return;

        bool _isFriend = m_Player.IsFriend;
        if (m_IsFriend == _isFriend && !_Force)
            return;

        m_IsFriend = _isFriend;

        m_ActionsGroup.RemoveAllNodes();

        if (m_Player.IsAccount)
        {
            UIStyle _styleAddchips = UIRender.GetStyle("profile_game_add_chips");
            UIStyle _styleGift = UIRender.GetStyle("profile_game_property");
            Vector2 _size = new Vector2(64f, 64f);
            float _height = 64f;

            // The own account gets chip purchase plus a gift-shop button when gifts are enabled,
            // for a total width of 64 or 133 (64 + 5 + 64). E.g. a 300-wide list with gifts gives
            // (300 - 133) * 0.5 = 83.5, so the buttons sit at 83.5 and 152.5.
            float _fullWidth = Account.instance.EnableGifts ? _size.x + _size.x + 5f : _size.x;
            float _offsetX = (RectInLCS.width - _fullWidth) * 0.5f;
            UIButton.Create(m_ActionsGroup, "button_addchips", new Rect(_offsetX, (_height - _size.y) * 0.5f, _size.x, _size.y), string.Empty, _styleAddchips,
                delegate
                {
                    StatisticManager.LogUIButtonClick("button_addchips");
                    MenuStore.Instantiate(UIStore.PageType.Chips, null, null, false);
                    if (m_Action != null)
                        m_Action();
                }, UIButtonHoverModificator.DarkeningEffect);
            _offsetX += _size.x + 5f;
            if (Account.instance.EnableGifts)
            {
                UIButton.Create(m_ActionsGroup, "button_buygift", new Rect(_offsetX, (_height - _size.y) * 0.5f, _size.x, _size.y), string.Empty, _styleGift,
                    delegate
                    {
                        UIDialogShop.Instantiate( null, new PlayerInfo[] { m_Player }, ShopClassType.Property, null, null, false);
                        if (m_Action != null)
                            m_Action();
                    }, UIButtonHoverModificator.DarkeningEffect);
            }
        }
        else
        {
            UIStyle _styleSendChips = UIRender.GetStyle("profile_game_send_chips");
            UIStyle _styleGift = UIRender.GetStyle("profile_game_property");
            UIStyle _styleRemoveFriend = UIRender.GetStyle("profile_game_remove_friend");
            UIStyle _styleAddFriend = UIRender.GetStyle("profile_game_add_friend");
            UIStyle _styleMessage = UIRender.GetStyle("profile_game_message");
            UIStyle _styleComplain = UIRender.GetStyle("profile_game_complain_fit");
            Vector2 _size = new Vector2(64f, 64f);
            float _height = 64f;

            // Other players start from four buttons and three gaps (4*64 + 15 = 271), and each
            // missing button takes off 69 (64 + 5). A button is missing when gifts are off, when
            // chip sending is None, or for a non-friend when support is off. E.g. a non-friend
            // with support off and everything else on: 271 - 69 = 202 for send chips, gift and add
            // friend.
            float _fullWidth = _size.x + _size.x + _size.x + _size.x + 15f;
            if (!Account.instance.EnableGifts)
                _fullWidth -= _size.x + 5f;

            if (RemoteConfig.SendChipsMode == SendChipsModeType.None)
                _fullWidth -= _size.x + 5f;

            if (!m_IsFriend && !AppConfig.SUPPORT_SUPPORT)
                _fullWidth -= _size.x + 5f;

            float _offsetX = (RectInLCS.width - _fullWidth) * 0.5f;

            if (RemoteConfig.SendChipsMode != SendChipsModeType.None)
            {
                UIButton.Create(m_ActionsGroup, "button_addchips", new Rect(_offsetX, (_height - _size.y) * 0.5f, _size.x, _size.y), string.Empty, _styleSendChips,
                    delegate
                    {
                        UIDialogChipsSend.Instantiate(m_Player);
                        if (m_Action != null)
                            m_Action();
                    }, UIButtonHoverModificator.DarkeningEffect);
                _offsetX += _size.x + 5f;
            }
            if (Account.instance.EnableGifts)
            {
                UIButton.Create(m_ActionsGroup, "button_buygift", new Rect(_offsetX, (_height - _size.y) * 0.5f, _size.x, _size.y), string.Empty, _styleGift,
                    delegate
                    {
                        UIDialogShop.Instantiate(null, new PlayerInfo[] { m_Player }, ShopClassType.Property, null, null, false);
                        if (m_Action != null)
                            m_Action();
                    }, UIButtonHoverModificator.DarkeningEffect);
                _offsetX += _size.x + 5f;
            }
            if (m_IsFriend)
            {
                UIButton.Create(m_ActionsGroup, "button_removefriend", new Rect(_offsetX, (_height - _size.y) * 0.5f, _size.x, _size.y), string.Empty, _styleRemoveFriend,
                    delegate
                    {
                        UIDialogBuddyRemove.Instantiate(m_Player);
                        if (m_Action != null)
                            m_Action();
                    }, UIButtonHoverModificator.DarkeningEffect);
                _offsetX += _size.x + 5f;
                UIButton.Create(m_ActionsGroup, "button_sendmessage", new Rect(_offsetX, (_height - _size.y) * 0.5f, _size.x, _size.y), string.Empty, _styleMessage,
                    delegate
                    {
                        MenuSignals.Instantiate(m_Player);
                        if (m_Action != null)
                            m_Action();
                    }, UIButtonHoverModificator.DarkeningEffect);
                _offsetX += _size.x + 5f;
            }
            else
            {
                UIButton.Create(m_ActionsGroup, "button_addfriend", new Rect(_offsetX, (_height - _size.y) * 0.5f, _size.x, _size.y), string.Empty, _styleAddFriend,
                    delegate
                    {
                        UIDialogBuddyAdd.Instantiate(m_Player);
                        if (m_Action != null)
                            m_Action();
                    }, UIButtonHoverModificator.DarkeningEffect);
                _offsetX += _size.x + 5f;
                if (AppConfig.SUPPORT_SUPPORT)
                {
                    // Unlike the other buttons, the complaint button does not call m_Action.
                    UIButton.Create(m_ActionsGroup, "button_complain", new Rect(_offsetX, (_height - _size.y) * 0.5f, _size.x, _size.y), string.Empty, _styleComplain,
                        delegate
                        {
                            UIDialogComplain.Instantiate(m_Player);
                        }, UIButtonHoverModificator.DarkeningEffect);
                    _offsetX += _size.x + 5f;
                }
            }
        }

        // After each rebuild the group's rect is set to the full width and 64 high, whichever
        // buttons were added.
        m_ActionsGroup.RectInLCS = new Rect(0, 0, RectInLCS.width, 64f);
    }

}
