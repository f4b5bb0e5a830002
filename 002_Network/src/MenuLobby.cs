using UnityEngine;

/// <summary>
/// The table lobby of SD screens: the grid of the current category's tables with its tabs, in a
/// bottom view of the multiview (the left one, or the right one in mode 2 when a table sits on
/// the left). The view is built once and later calls attach it again.
/// </summary>
[AddComponentMenu("Scripts/Menu/Lobby")]
public class MenuLobby : MenuBase
{
    private const float FILTER_WIDTH = 200f;
    private const float TABLE_VIEW_WIDTH = 400f;

    private static MenuLobby m_MenuInstance = null;

    private BlackjackLobbyController m_LobbyController = null;

    public static void Instantiate()
    {
        GoogleAnalitics.TrackScreen("MenuLobby");
        RemovePanel();
        // The tables are refreshed (and then every 120 s) when the view is built or attached
        // again, a detached view having stopped its refreshes; an attached one refreshes once, so a
        // category stored meanwhile (a new category's notice) shows its tables.
        if (m_MenuInstance.IsNULL())
        {
            m_MenuInstance = MenuUtils.CreateAndAttachView<MenuLobby>(LobbySlot());
            m_MenuInstance.Create();
            m_MenuInstance.m_LobbyController.PushValues();
        }
        else if (MultiviewManager.instance.GetSlotByView(m_MenuInstance) == null)
        {
            MenuUtils.AttachView(LobbySlot(), m_MenuInstance);
            m_MenuInstance.m_LobbyController.PushValues();
        }
        else
        {
            MultiviewManager.instance.SwitchToView(m_MenuInstance.Slot);
            m_MenuInstance.m_LobbyController.RefreshTables();
        }
    }

    public static void DestroyInstance()
    {
        if (m_MenuInstance.IsNotNULL())
            m_MenuInstance.Remove();
    }

    /// <summary>
    /// The bottom left view, or in mode 2 the bottom right one when a table sits on the left.
    /// </summary>
    private static MultiviewSlot LobbySlot()
    {
        if (AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode2 && MultiviewManager.instance.GetViewInSlot(MultiviewSlot.BottomLeft).IsTable())
            return MultiviewSlot.BottomRight;
        return MultiviewSlot.BottomLeft;
    }

    public override string Title
    {
        get { return Language.Get("MAIN_LOBBY"); }
    }

    public BlackjackLobbyController LobbyController
    {
        get { return m_LobbyController; }
    }

    private void Create()
    {
        base.OnCreateMenu();
        m_LobbyController = gameObject.AddComponent<BlackjackLobbyController>();
        m_LobbyController.Init(null, () => MenuMain.Instantiate());
        m_LobbyController.UpdateValuesToDefault();
        // The friends filter on the left, the grid, and the picked table on the right.
        Rect view = MenuUtils.STANDART_PAGES_VIEW;
        UIFriendsFilter.Create(m_BeforeAdNode, "friends_filter", new Rect(view.x, view.y, FILTER_WIDTH, view.height), m_LobbyController);
        UITableGridTabs.Create(m_BeforeAdNode, "table_grid", new Rect(view.x + FILTER_WIDTH, view.y, view.width - FILTER_WIDTH - TABLE_VIEW_WIDTH, view.height), m_LobbyController);
        UIBlackjackTableView.Create(m_BeforeAdNode, "table_view", new Rect(view.xMax - TABLE_VIEW_WIDTH, view.y, TABLE_VIEW_WIDTH, view.height), m_LobbyController);
    }
}
