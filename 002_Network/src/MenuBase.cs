using UnityEngine;

/// <summary>
/// Base of the lobby menus (main, store, profile, settings, messages, quests). A menu is a full
/// screen view in a multiview slot. On HD screens the side menus open instead as one modal
/// panel over the lobby (TryInstantiatePanel); only one such panel exists at a time.
/// </summary>
public abstract class MenuBase : MultiviewNode
{
    private static UIDialogModal m_Panel = null;

    /// <summary>
    /// The layer menu content is built in, below the ad layer a menu may add on top.
    /// </summary>
    protected UINode m_BeforeAdNode = null;

    private bool m_Created = false;

    /// <summary>
    /// Opens the menu content as the modal panel when the screen has room for panels (HD), and
    /// returns it; returns null on SD, where the caller shows a full view instead. A large panel
    /// takes the standard page area, a normal one the default dialog size.
    /// </summary>
    public static UIDialogModal TryInstantiatePanel(UIDialogModal.CreateContentMethod _CreateContent, UIMenuBar.MenuKind _MenuKind, bool _Large = false)
    {
        if (!AppConfig.IS_HD)
            return null;

        RemovePanel();
        UISize size = _Large ? new UISize(MenuUtils.STANDART_PAGES_VIEW.width, MenuUtils.STANDART_PAGES_VIEW.height) : UIDialogModal.DEFAULT_SIZE;
        m_Panel = UIDialogModal.Instantiate("menu_panel_" + _MenuKind, size, _CreateContent);
        return m_Panel;
    }

    /// <summary>
    /// Closes the open panel, if any.
    /// </summary>
    public static void RemovePanel()
    {
        if (m_Panel.IsNotNULL())
            m_Panel.Remove(false);
        m_Panel = null;
    }

    public virtual string Title
    {
        get { return string.Empty; }
    }

    public virtual UIMenuBar.MenuKind MenuKind
    {
        get { return UIMenuBar.MenuKind.Other; }
    }

    /// <summary>
    /// Menus fill the screen.
    /// </summary>
    protected override void DoAwake()
    {
        base.DoAwake();
        Create(UICamera.viewPort);
    }

    /// <summary>
    /// Builds the content layer; subclasses add their content after calling this.
    /// </summary>
    protected virtual void OnCreateMenu()
    {
        if (m_BeforeAdNode.IsNotNULL())
            m_BeforeAdNode.Remove();
        m_BeforeAdNode = UINode.Create(this, "before_ad_node", RectInLCS);
        m_Created = true;
    }

    /// <summary>
    /// Runs every frame while the built menu is on screen.
    /// </summary>
    protected virtual void OnUpdateMenu()
    {
    }

    private void Update()
    {
        if (m_Created && Shown)
            OnUpdateMenu();
    }
}
