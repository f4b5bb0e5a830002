/*
 * Lays out the HD lobby with fixed pixel metrics measured from the camera size. A table list runs
 * along the top and a tabbed table grid fills the central dock, which is also reported as the
 * central ad area. The left column holds the profile and the friend grid, and subclasses build the
 * right-column buttons. Creation and reselection both set up the lobby controller with the
 * selected player and a callback that re-enters the main menu. Banners that reach past the sign-in
 * tooltip pointer go onto the over-tooltip layer and dismiss the tooltip.
 */
using Promises;
using UnityEngine;
using Date = System.DateTime;

public abstract class MenuMainHD : MenuMain
{
    private UITooltip m_Tooltip = null;


    protected UIOnlineCounter m_OnlineCounter = null;
    
    public abstract UILobbyController LobbyController { get; }
    private UINode m_CenterNode = null;
    
    protected abstract void CreateRightColumnButtons();
    
    protected float ColumnMargin { get { return 25; } }
    /// <summary>
    /// Content starts 426 pixels above the camera's bottom; e.g. with a 768-high camera, MenuOffset
    /// is 342 and DockHeight is 768 - 342 - 25 = 401.
    /// </summary>
    protected float MenuOffset { get { return UICamera.height - 426; } }
    protected float LeftColumnWidth { get { return FriendSize * FriendColumns; } }

    protected int FriendColumns { get { return 3; } }
    protected float FriendSize { get { return 74; } }
    protected float RightColumnWidth { get { return 245; } }
    
    protected float PlayNowButtonHeight { get { return 125; } }

    protected int MiniButtonsMargin { get { return 10; } }

    protected float MiniButtonsOffset { get { return MiniButtonsMargin * 2; } }

    protected float MaxTableWidth { get { return 500; } }

    private float DockHeight { get { return UICamera.height - MenuOffset - ColumnMargin; } }
    
    private Rect ProfileRect { get { return new Rect(ColumnMargin, MenuOffset, LeftColumnWidth, FriendSize); } }

    private Vector2 FriendsOffset { get { return new Vector2(ColumnMargin, MenuOffset + FriendSize + 5); } }

    /// <summary>
    /// Spans between the columns: the left edge is 2*25 + 222 = 272 (LeftColumnWidth is 3*74), the
    /// right edge is the camera width minus 2*25 + 245 = 295, and it runs from MenuOffset down to
    /// 25 pixels above the bottom.
    /// </summary>
    private Rect CentralDockRect { get { return Rect.MinMaxRect(ColumnMargin * 2 + LeftColumnWidth, MenuOffset, UICamera.width - (ColumnMargin * 2 + RightColumnWidth), UICamera.height - ColumnMargin); } }

	/// <summary>
	/// Anchors the sign-in tooltip and serves as the overlap threshold for banners: the
	/// mini-buttons' local x, and their y raised by a quarter of their height less their margin.
	/// </summary>
	private Vector2 TooltipPointer { get { var point = new Vector2(m_MiniButtonsContainer.transform.localPosition.x, 
                                                 m_MiniButtonsContainer.transform.localPosition.y + m_MiniButtonsContainer.RectInLCS.height * 0.25f - m_MiniButtonsContainer.Margin
                                           ); return point; } }

	protected override UINode LobbyCenterNode { get { return m_CenterNode; } }
    protected override UINode LobbyButtonNode { get { return null; } }

    protected override void DoDisable()
    {
        base.DoDisable();

        // Requests a fade to 0 after the base has stopped any running fade.
        HideAds();
    }

    protected override void Select(PlayerInfo _Selected)
    {
        base.Select(_Selected);
        LobbyController.Init(_Selected, () => MenuMain.Instantiate());
        LobbyController.PushValues();
    }

    protected override void OnCreateMenu(PlayerInfo _Selected)
    {
        base.OnCreateMenu(_Selected);
        
        // The table strip fills the space between the menu bar and MenuOffset. Table width is
        // capped at 500; e.g. a 1366-wide camera leaves 1366 - 222 - 245 - 100 = 799, so 500 is
        // used.
        var tablesHeight = MenuOffset - UIMenuBarHD.ViewHeight;

        var tableSpace = UICamera.width - LeftColumnWidth - RightColumnWidth - 4 * ColumnMargin;

        var tablesRect = new Rect(0, UIMenuBarHD.ViewHeight, UICamera.width, tablesHeight);
        var table = UITableList.Create(m_UnderAdNode, "table_list", tablesRect, LobbyController, Mathf.Min(tableSpace, MaxTableWidth), tablesHeight, 30); 
        
        m_CenterNode = UITableGridTabs.Create(m_UnderAdNode, "table_grid", CentralDockRect, LobbyController);
        
        LobbyController.Init(_Selected, () => MenuMain.Instantiate());
        LobbyController.PushValues();

        UIMenuProfile.Create(m_UnderAdNode, "main_profile", ProfileRect, CurrentProfileClicked);

        // Picking a friend opens the friends page and picking a stranger opens the search page,
        // both for that player.
        m_FriendList = UIMenuFriendList.Create(m_UnderAdNode, "friend_list", FriendsOffset, FriendSize, FriendColumns, 2,  TopFriendSelectedDelegate, null, StrangerSelectedDelegate);

        CreateRightColumnButtons();
    }
    private void TopFriendSelectedDelegate(PlayerInfo _PlayerInfo)
    {
        MenuFriends.Instantiate(UIFriends.PageType.Friends, _PlayerInfo, false);
    }


    private void StrangerSelectedDelegate(PlayerInfo _PlayerInfo)
    {
        
        MenuFriends.Instantiate(UIFriends.PageType.Search, _PlayerInfo, false);
    }
    private void CurrentProfileClicked()
    {
        MenuProfile.Instantiate(null);
    }

	protected override void CreateSignInTooltip(string _TooltipMessageID)
	{
		m_Tooltip = UITooltip.Create(m_TooltipNode, "tooltip", TooltipPointer, Language.Get("MAIN_SIGN_IN_TOOLTIP_TITLE"), UITooltip.TooltipType.RIGHT, UITooltip.Text(Language.Get(_TooltipMessageID)));
	}

	/// <summary>
	/// Fades the ad area in unless the view has been destroyed.
	/// </summary>
	protected override void SwitchToAdView() 
	{
        if (this.IsNULL())
        {
            return;
        }

		UnhideAds(); 
	}
	protected override void SwitchToDefaultView() { }

	/// <summary>
	/// A banner whose right edge passes the tooltip pointer's x dismisses any sign-in tooltip and
	/// goes onto the over-tooltip layer. Other banners go into the fading ad area, or get null when
	/// that area was never built.
	/// </summary>
	protected override UINode GetGroupForAd(Rect _BannerRect, string _PlaceID)
	{
		if (m_Tooltip.IsNotNULL())
        {
            // Check if banner is overlaped by tooltip
            if (_BannerRect.xMax > TooltipPointer.x)
            {
                m_Tooltip.Disappear();
            }
		}

        if (_BannerRect.xMax > TooltipPointer.x)
		{ return m_OverTooltipNode; }
        return m_AdAreaWithFade != null ? m_AdAreaWithFade.Root : null;
	}
}
