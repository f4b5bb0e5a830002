using System;
using UnityEngine;

/// <summary>
/// The HD menu bar across the top of the screen: the game title and one button per section
/// (main, profile, store, friends, messages, quests, help, settings), with counters on the
/// messages, store and quests buttons. One bar exists at a time; incoming messages pop up under
/// its right end.
/// </summary>
public class UIMenuBarHD : UIMenuBar
{
    private const float BUTTON_WIDTH = 110f;

    private static UIMenuBarHD m_Instance = null;

    /// <summary>
    /// Height of the bar: HD pages start below it.
    /// </summary>
    public static float ViewHeight
    {
        get { return 84f; }
    }

    /// <summary>
    /// Builds the bar unless it is already on screen.
    /// </summary>
    public static void Instantiate()
    {
        if (m_Instance.IsNotNULL())
            return;
        m_Instance = Utility.CreateObject<UIMenuBarHD>(null, ID);
        // Registering the group creates the bar in its rect.
        UIRender.RegisterGroup(m_Instance, new Rect(0f, 0f, UICamera.width, ViewHeight), UIPriority.MenuBar);
    }

    public static void DestroyInstance()
    {
        if (m_Instance.IsNotNULL())
            m_Instance.Remove();
        m_Instance = null;
    }

    protected override Vector2 MessagePivot
    {
        get { return new Vector2(UICamera.width - BUTTON_WIDTH, ViewHeight); }
    }

    protected override UIMessage.Side MessageSide
    {
        get { return UIMessage.Side.Top; }
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        UIRender.UnregisterGroup(this);
    }

    public override void Create(Rect _Rect)
    {
        base.Create(_Rect);
        UIImage.Create(this, "background", RectInLCS, UIRender.GetStyle("menu_bar_background"));

        MenuKind[] kinds = { MenuKind.Main, MenuKind.Profile, MenuKind.Store, MenuKind.Friends, MenuKind.Signals, MenuKind.Quests, MenuKind.Help, MenuKind.Settings };
        Action[] actions = { () => MenuMain.Instantiate(), ProfileButtonDelegate, StoreButtonDelegate, FriendsButtonDelegate, SignalsButtonDelegate, QuestsButtonDelegate,
            HelpButtonDelegate, SettingsButtonDelegate };
        float x = _Rect.width - BUTTON_WIDTH * kinds.Length;
        m_GameTitle = UIButton.Create(this, "game_title", new Rect(0f, 0f, x, _Rect.height), AppConfig.LOCALIZED_TITLE_NAME, UIRender.GetStyle("menu_bar_title"), OpenURLDelegate);
        for (int i = 0; i < kinds.Length; ++i)
        {
            string name = kinds[i].ToString().ToLowerInvariant();
            m_Buttons[kinds[i]] = UIButton.Create(this, "button_" + name, new Rect(x + i * BUTTON_WIDTH, 0f, BUTTON_WIDTH, _Rect.height), string.Empty,
                UIRender.GetStyle("menu_bar_button_" + name), actions[i], UIButtonHoverModificator.AppearingEffect);
        }
        m_SignalsQty = CreateCounter(MenuKind.Signals);
        m_StoreQty = CreateCounter(MenuKind.Store);
        m_QuestsQty = CreateCounter(MenuKind.Quests);
    }

    private UILabelInCircle CreateCounter(MenuKind _Kind)
    {
        UINode button = m_Buttons[_Kind];
        UILabelInCircle counter = UITools.CreateObject<UILabelInCircle>(button, "qty");
        counter.Create(new Rect(button.RectInLCS.width - 36f, 4f, 32f, 32f));
        counter.Value = 0;
        return counter;
    }
}
