/*
 * Opens the friends screen by first trying a modal panel through MenuBase.TryInstantiatePanel.
 * When that returns nothing, it falls back to a MenuFriends view in the top right multiview slot.
 * Both live in static fields, so at most one dialog and one view exist. A later call reattaches
 * the existing view and reopens its UIFriends at the requested page and player instead of
 * rebuilding it.
 */
using UnityEngine;

/// <summary>
/// The friends menu: the tabbed friends screen (Friends, Search, Invite) as a panel on HD, or
/// as the top right view elsewhere. The view is built once and later calls open it at the page
/// and player asked for.
/// </summary>
[AddComponentMenu("Scripts/Menu/Friends")]
public class MenuFriends : MenuBase
{
    private static UIDialogModal m_DialogInstance = null;
    private static MenuFriends m_MenuInstance = null;

    private UIFriends m_Friends = null;

    public static void Instantiate(UIFriends.PageType _Start)
    {
        Instantiate(_Start, null);
    }

    public static void Instantiate(UIFriends.PageType _Start, PlayerInfo _Player, bool _Switch = true)
    {
        // Removing any earlier dialog first keeps two panels from stacking.
        DestroyDialog();
        // The lambda reads m_DialogInstance when it runs, not when it is built, so it removes
        // whichever dialog is current at close time.
        System.Action close = () =>
            {
                if (m_DialogInstance.IsNotNULL())
                    m_DialogInstance.Remove(false);
            };
        UIDialogModal.CreateContentMethod create = (Rect _DialogRect) => { return UIFriends.Create(null, "friends", _DialogRect, _Start, close, _Player, false); };

        try
        {
            m_DialogInstance = MenuBase.TryInstantiatePanel(create, UIMenuBar.MenuKind.Friends);
            if (m_DialogInstance.IsNULL())
            {
                if (m_MenuInstance.IsNULL())
                {
                    m_MenuInstance = MenuUtils.CreateAndAttachView<MenuFriends>(MultiviewSlot.TopRight, _Switch);
                    m_MenuInstance.Create(_Start, _Player);
                }
                else
                {
                    MenuUtils.AttachView(MultiviewSlot.TopRight, m_MenuInstance, _Switch);
                    if (m_MenuInstance.m_Friends.IsNotNULL())
                        m_MenuInstance.m_Friends.Open(_Start, _Player);
                }
                GoogleAnalitics.TrackScreen("MenuFriends");
            }
        }
        catch (System.NullReferenceException e)
        {
            // Only NullReferenceException is caught and logged; any other exception reaches the
            // caller.
            Print.LogException(e);
        }
    }

    public static bool HasDialog()
    {
        return m_DialogInstance.IsNotNULL();
    }

    public static void DestroyDialog()
    {
        if (m_DialogInstance.IsNotNULL())
            m_DialogInstance.Remove(false);
    }

    public static void DestroyInstance()
    {
        if (m_MenuInstance.IsNotNULL())
            m_MenuInstance.Remove(-1.0f);
    }

    public override string Title
    {
        get { return Language.Get("FRIENDS_MENU_TITLE"); }
    }

    public override UIMenuBar.MenuKind MenuKind
    {
        get { return UIMenuBar.MenuKind.Friends; }
    }

    private void Create(UIFriends.PageType _Start, PlayerInfo _Player)
    {
        base.OnCreateMenu();
        // In view form, closing goes back to the main menu rather than removing a dialog.
        m_Friends = UIFriends.Create(m_BeforeAdNode, "friends", MenuUtils.STANDART_PAGES_VIEW, _Start, () => { MenuMain.Instantiate(); }, _Player, false);
    }
}
