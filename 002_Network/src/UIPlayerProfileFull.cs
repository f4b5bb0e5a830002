/*
 * Builds a full profile panel for one player inside a vertical UILinkedList and keeps its text and
 * action buttons in step with that player's PlayerInfo. The first Create call adds these child
 * sections in order: a spacer, a status block, an info block (avatar, text lines and an action
 * row), tables, achievements, a property section, and a moderator section only for moderators. It
 * then runs every UpdateX with force so each label gets its first text. After that, Update polls
 * the PlayerInfo each frame, and each UpdateX rewrites its label only when the value differs from
 * the cached m_ field paired with that label. The action row is cleared and rebuilt whenever the
 * friend flag changes.
 */
using UnityEngine;

public class UIPlayerProfileFull : UILinkedList
{
    public UIPlayerProfileFull() {}

    /// <summary>
    /// Creates the component under _Group with _ID through UITools.CreateObject, then runs the
    /// instance Create to build the contents.
    /// </summary>
    public static UIPlayerProfileFull Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile, System.Action _Action)
    {
        UIPlayerProfileFull profile = UITools.CreateObject<UIPlayerProfileFull>(_Group, _ID);
        profile.Create(_Rect, _Profile, _Action);
        return profile;
    }

    public PlayerInfo Player
    {
        get { return m_Player; }
    }

    /// <summary>
    /// Does nothing until Create has set m_Player. Each unforced update compares against its cached
    /// value, so a frame with no changes rewrites nothing.
    /// </summary>
    void Update()
    {
        if(m_Player == null)
            return;

        UpdateNick();
        UpdateAmount();
        UpdateCoins();
        UpdateLocation();
        UpdateLevel();
        UpdateActions();
    }

    public void Create(Rect _Rect, PlayerInfo _Player, System.Action _Action)
    {
        // Runs before any child is built, because the children size themselves from
        // RectInLCS.width.
        Create(_Rect, UILinkedList.Direction.Vertical);

        // Both fields must be set before the Create* helpers run, since they pass m_Player and
        // m_Action on to child widgets.
        m_Player = _Player;
        m_Action = _Action;

        CreateDescrNode();
        CreateAchivesNode();
        CreatePropertyNode();
        if (Account.instance.Info.IsModerator)
        {
            CreateModeratorNode();
        }

        // Forcing is needed because the cached defaults can already match the player. For example,
        // a level 0 player equals m_Level = 0, and a non-friend equals m_IsFriend = false. Without
        // force, those labels would stay empty and no action buttons would be built.
        UpdateNick(true);
        UpdateAmount(true);
        UpdateCoins(true);
        UpdateLocation(true);
        UpdateLevel(true);
        UpdateActions(true);
    }

    private void CreateDescrNode()
    {
        // Spacer at the top of the list, 16 high.
        CreateEmptyNode(16.0f);
        UIPlayerStatus.Create(this, "status", new Rect(0.0f, 0.0f, RectInLCS.width, 0.0f), m_Player, 90.0f, true);

        // Create Profile Descr node
        UINode infoNode = UINode.Create(
            this, 
            "info",
            new Rect(0.0f, 0.0f, RectInLCS.width, 211.0f),
            false
        );

        // Create Icon Node
        float nodePadding = 2.0f;

        // Square avatar holder, 181 by 181, inset 2 from the left edge of the 211-high info block.
        UINode avatarNode = UINode.Create(
            infoNode,
            "avatar_node",
            new Rect(nodePadding, 0.0f, 181.0f, 181.0f),
            false
        );

        // The avatar is offset by 2 and shrunk by 2, so it spans 2 to 181 inside the holder.
        UIPlayerAvatar avatar = UIPlayerAvatar.Create(
            avatarNode,
            "avatar",
            new Rect(nodePadding, nodePadding, avatarNode.RectInLCS.width - nodePadding, avatarNode.RectInLCS.height - nodePadding),
            m_Player
        );

        UIStyle frameStyle = UIRender.GetStyle("avatar_white_frame");
        // The frame rect is the avatar rect grown by the padding of the frame style's Normal
        // state.
        UIResizableNode.Create(avatar, "ResizableNode", avatar.RectInLCS, (UINode _Node)=>{
            UIFrame.Create(_Node, "avatar_frame", frameStyle.AddPaddingToRect(avatar.RectInLCS, UIStyleStateType.Normal), frameStyle);
        });

        // Create Texts Node
        float offset = 0.0f;
        // The text column starts at x 207, to the right of the avatar holder (which ends at 2 +
        // 181 = 183), and takes the rest of the info width.
        float padding = 207.0f;
        float width = infoNode.RectInLCS.width - padding;

        m_NickGroup = UIText.Create(
            infoNode,
            "name",
            new Rect(padding, offset, width, 30.0f),
            "",
            UIRender.GetStyle("menu_friend_profile_name")
        );
        // Offset stacks the lines. With coins: name 0, amount 30, coins 60, level 90, location
        // 114. Without coins, level moves to 60 and location to 84.
        offset += 30.0f;

        m_AmountGroup = UIText.Create(
            infoNode,
            "amount",
            new Rect(padding, offset, width, 30.0f),
            "",
            UIRender.GetStyle("menu_friend_profile_money")
        );
        offset += 30.0f;

        // The coins line is built only for players with IsAccount set. Otherwise m_CoinsGroup
        // stays null and UpdateCoins returns at once.
        if(m_Player.IsAccount)
        {
            m_CoinsGroup = UIText.Create(
                infoNode,
                "coins",
                new Rect(padding, offset, width, 30.0f),
                "",
                UIRender.GetStyle("menu_friend_profile_coins")
            );
            offset += 30.0f;
        }
        
        m_LevelGroup = UIText.Create(
            infoNode,
            "level",
            new Rect(padding, offset, width, 24.0f),
            "",
            UIRender.GetStyle("menu_friend_info_level_value")
        );
        offset += 24.0f;

        // Create Location Node
        m_LocationGroup = UIText.Create(
            infoNode,
            "location",
            new Rect(padding, offset, width, 24.0f),
            "",
            UIRender.GetStyle("menu_friend_info_location_value")
        );

        // The action row sits at a fixed y of 138, whatever the offset. In the coins layout,
        // location ends at 114 + 24 = 138, and the row ends at 202, inside the 211-high info
        // block.
        m_ActionsGroup = UINode.Create(
            infoNode,
            "actions",
            new Rect(0.0f, 138.0f, infoNode.RectInLCS.width, 64.0f),
            false
        );

        // Added to this list rather than to infoNode, so the tables come after the info block.
        // This is the only child that receives m_Action.
        UIPlayerTables.Create(
            this,
            "tables",
            new Rect(0.0f, 0.0f, RectInLCS.width, 0.0f),
            m_Player,
            m_Action
        );
    }

    private void CreatePropertyNode()
    {
        // Passes no action, unlike the tables section.
        UIPlayerProperty.Create(
            this,
            "property",
            new Rect(0.0f, 0.0f, RectInLCS.width, 0.0f),
            m_Player,
            null,
            UIPlayerProperty.Flag.CASH,
            62.0f
        );
    }

    private void CreateAchivesNode()
    {
        UIPlayerAchievement.Create(
            this,
            "achievements",
            new Rect(0.0f, 0.0f, RectInLCS.width, 0.0f),
            m_Player,
            62.0f
        );
    }

    private void CreateModeratorNode()
    {
        UIPlayerModerator.Create(
            this,
            "moderator",
            new Rect(0.0f, 0.0f, RectInLCS.width, 0.0f),
            m_Player
        );
    }

    /// <summary>
    /// Zero-width node that only takes up vertical space in the list.
    /// </summary>
    private void CreateEmptyNode(float _Height)
    {
        UINode.Create(
            this,
            "null",
            new Rect(0.0f, 0.0f, 0.0f, _Height),
            false
        );
    }

    private void UpdateNick(bool _Force = false)
    {
        // Returns when the label was never built, as with coins for players without IsAccount.
        if(m_NickGroup.IsNULL())
            return;

        if(m_Player.Nick == m_Nick && !_Force)
            return;

        m_Nick = m_Player.Nick;
        m_NickGroup.Text = m_Nick;
    }

    private void UpdateAmount(bool _Force = false)
    {
        if(m_AmountGroup.IsNULL())
            return;

        // Exact double comparison; any change in the amount, however small, rewrites the label.
        double amount = m_Player.Amount;
        if(m_Amount == amount && !_Force)
            return;

        m_Amount = amount;

        m_AmountGroup.Text = Utility.ToDisplayCurrencyString(m_Amount);
    }

    private void UpdateCoins(bool _Force = false)
    {
        if(m_CoinsGroup.IsNULL())
            return;

        if(m_Coins == m_Player.Gold && !_Force)
            return;

        m_Coins = m_Player.Gold;

        // Fills the localized coins template with the coin value formatted by
        // ToDisplayCurrencyString.
        m_CoinsGroup.Text = Utility.StringFormat(
            Language.Get("PROFILE_COINS_OF_PLAYER"),
            new object[] {
                Utility.ToDisplayCurrencyString(m_Coins, true, false, false, false)
            }
        );
    }

    private void UpdateLocation(bool _Force = false)
    {
        if(m_LocationGroup.IsNULL())
            return;

        string location = m_Player.Location; 
        if(m_Location == location && !_Force)
            return;

        m_Location = location;

        m_LocationGroup.Text = m_Location;
    }

    private void UpdateLevel(bool _Force = false)
    {
        if(m_LevelGroup.IsNULL())
            return;

        if(m_Level == m_Player.Level && !_Force)
            return;

        m_Level = m_Player.Level;

        // Level is shown with the "N" number format under Utility.CurrencyFormatInfo and placed
        // into the localized level template.
        m_LevelGroup.Text = Utility.StringFormat(
            Language.Get("PROFILE_LEVEL_OF_PLAYER"),
            new object[] {
                m_Level.ToString("N", Utility.CurrencyFormatInfo)
            }
        );
    }

    private void UpdateActions(bool _Force = false)
    {
        if(m_ActionsGroup.IsNULL())
            return;

        // Only a change in IsFriend triggers a rebuild. Changes to SendChipsMode, EnableGifts or
        // IsAccount show up only on the next rebuild.
        bool isFriend = m_Player.IsFriend;
        if(m_IsFriend == isFriend && !_Force)
            return;

        m_IsFriend = isFriend;

        // Old buttons are removed first, so a rebuild does not stack a new set on top of the
        // previous one.
        m_ActionsGroup.RemoveAllNodes();

        // Buttons run left to right from x 195, each 64 wide, with a step of 69 (a gap of 5). For
        // example, chips at 195, remove friend at 264, and message at 333.
        float buttonOffset = 195.0f;
        
        if (RemoteConfig.SendChipsMode != SendChipsMode.Hide)
        {
            UIButton.Create(
              m_ActionsGroup,
              "add_chips",
              new Rect(buttonOffset, 0.0f, 64.0f, 64.0f),
              "",
              UIRender.GetStyle("profile_game_send_chips"),
              delegate() {
                  // The delegates read the m_Player field when clicked, not when built.
                  UIDialogChipsSend.Instantiate(m_Player);
              },
              UIButtonHoverModificator.DarkeningEffect
            );
            buttonOffset += 69.0f;
        }

        // Friends get remove and message buttons. Non-friends get an add button only when
        // IsAccount is false, so a non-friend with IsAccount gets neither.
        if(m_IsFriend)
        {
            UIButton.Create(
                m_ActionsGroup,
                "remove_friend",
                new Rect(buttonOffset, 0.0f, 64.0f, 64.0f),
                "",
                UIRender.GetStyle("profile_game_remove_friend"),
                delegate() {
                    UIDialogBuddyRemove.Instantiate(m_Player);
                },
                UIButtonHoverModificator.DarkeningEffect
            );
            buttonOffset += 69.0f;

            UIButton.Create(
                m_ActionsGroup,
                "send_message",
                new Rect(buttonOffset, 0.0f, 64.0f, 64.0f),
                "",
                UIRender.GetStyle("profile_game_message"),
                delegate() {
                    MenuSignals.Instantiate(m_Player);
                },
                UIButtonHoverModificator.DarkeningEffect
            );
            buttonOffset += 69.0f;
        }
        else if(!m_Player.IsAccount)
        {
            UIButton.Create(
                m_ActionsGroup,
                "add_friend",
                new Rect(buttonOffset, 0.0f, 64.0f, 64.0f),
                "",
                UIRender.GetStyle("profile_game_add_friend"),
                delegate() {
                    UIDialogBuddyAdd.Instantiate(m_Player);
                },
                UIButtonHoverModificator.DarkeningEffect
            );
            buttonOffset += 69.0f;
        }

        if (Account.instance.EnableGifts)
        {
            UIButton.Create(
                m_ActionsGroup,
                "buy_gift",
                new Rect(buttonOffset, 0.0f, 64.0f, 64.0f),
                "",
                UIRender.GetStyle("profile_game_property"),
                delegate() {
					UIDialogShop.Instantiate(null, new [] { m_Player }, ShopClassType.Property, null);
                },
                UIButtonHoverModificator.DarkeningEffect
            );
            buttonOffset += 69.0f;
        }

        // The last possible button, so the offset is not advanced after it.
        if(AppConfig.SUPPORT_SUPPORT)
        {
            UIButton.Create(
                m_ActionsGroup,
                "button_complain",
                new Rect(buttonOffset, 0.0f, 64.0f, 64.0f),
                "",
                UIRender.GetStyle("profile_game_complain"),
                delegate () {
                    UIDialogComplain.Instantiate(m_Player);
                },
                UIButtonHoverModificator.DarkeningEffect
            );
        }
    }

    /// <summary>
    /// Set once by Create; every update reads from it.
    /// </summary>
    private PlayerInfo m_Player = null;

    /// <summary>
    /// Each cached value sits next to the label it feeds; the update methods compare against the
    /// cache to decide whether to rewrite the label.
    /// </summary>
    private string m_Nick = null;
    private UIText m_NickGroup = null;

    private double m_Amount = 0.0;
    private UIText m_AmountGroup = null;

    private double m_Coins = 0;
    private UIText m_CoinsGroup = null;

    private string m_Location = null;
    private UIText m_LocationGroup = null;

    private int m_Level = 0;
    private UIText m_LevelGroup = null;
    
    /// <summary>
    /// Together with m_ActionsGroup, decides when the button row is rebuilt.
    /// </summary>
    private bool m_IsFriend = false;
    private UINode m_ActionsGroup = null;

    /// <summary>
    /// Handed only to the tables section.
    /// </summary>
    private System.Action m_Action = null;
}
