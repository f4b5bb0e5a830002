using UnityEngine;

/// <summary>
/// The help menu: the help center's page, loaded from the support host, as a panel on HD or as
/// the top right view elsewhere.
/// </summary>
[AddComponentMenu("Scripts/Menu/Help")]
public class MenuHelp : MenuBase
{
    private static UIDialogModal m_DialogInstance = null;
    private static MenuHelp m_MenuInstance = null;

    private string m_Page = null;

    /// <summary>
    /// The help center's start page.
    /// </summary>
    public const string START_PAGE = "index.html";

    /// <summary>
    /// The address of a help center page: _Page under the support host's help path, or the start
    /// page when null or empty.
    /// </summary>
    public static string PageUrl(string _Page)
    {
        return string.Format(AppConfig.DEFAULT_HTTP_SCHEME + "{0}/client/help/{1}", AppConfig.SUPPORT_DOMAIN_NAME, string.IsNullOrEmpty(_Page) ? START_PAGE : _Page);
    }

    public static void Instantiate()
    {
        Instantiate(null);
    }

    /// <summary>
    /// Opens the help center at _Page (null: its start page). A view already built for another
    /// page is rebuilt.
    /// </summary>
    public static void Instantiate(string _Page)
    {
        DestroyDialog();
        System.Action close = () =>
            {
                if (m_DialogInstance.IsNotNULL())
                    m_DialogInstance.Remove(false);
            };
        UIDialogModal.CreateContentMethod create = (Rect _DialogRect) =>
            {
                return UIWindowFrame.Create(null, "window_help", _DialogRect, (UINode _Frame, Rect _FrameRect) =>
                    {
                        return UIHtmlPage.Create(_Frame, "help", _FrameRect, PageUrl(_Page)).Rect;
                    }, close);
            };

        try
        {
            m_DialogInstance = MenuBase.TryInstantiatePanel(create, UIMenuBar.MenuKind.Help);
            if (m_DialogInstance.IsNULL())
            {
                if (m_MenuInstance.IsNotNULL() && m_MenuInstance.m_Page != _Page)
                    m_MenuInstance.Remove();
                if (m_MenuInstance.IsNULL())
                {
                    m_MenuInstance = MenuUtils.CreateAndAttachView<MenuHelp>(MultiviewSlot.TopRight);
                    m_MenuInstance.Create(_Page);
                }
                else
                {
                    MenuUtils.AttachView(MultiviewSlot.TopRight, m_MenuInstance);
                }
                GoogleAnalitics.TrackScreen("MenuHelp");
            }
        }
        catch (System.NullReferenceException e)
        {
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
        get { return Language.Get("HELP_MENU_TITLE"); }
    }

    public override UIMenuBar.MenuKind MenuKind
    {
        get { return UIMenuBar.MenuKind.Help; }
    }

    private void Create(string _Page)
    {
        base.OnCreateMenu();
        m_Page = _Page;
        UIHtmlPage.Create(m_BeforeAdNode, "help", MenuUtils.STANDART_PAGES_VIEW, PageUrl(_Page));
    }
}
