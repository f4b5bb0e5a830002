/*
 * Abstract base for the menu bar. It keeps its buttons keyed by MenuKind and refreshes the
 * signals, store and quests counters every frame. While enabled, it forwards queued messages to
 * UIMessage at a pivot and side that subclasses supply. Most section delegates log the click and
 * then toggle their section: they return to the main menu if that section is the current view,
 * close its dialog if one is open, and open it otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UIMenuBar : UINode
{
    #region Readonly & Static Fields

    public static string ID
    {
        get { return "menu_bar"; }
    }

    #endregion

    #region Fields

    public enum MenuKind
    {
        Main,
        Store,
        Friends,
        Signals,
        Help,
        Settings,
        Profile,
        Quests,
        Other,
    }

    protected Dictionary<MenuKind, UINode> m_Buttons = new Dictionary<MenuKind, UINode>();

    protected UILabelInCircle m_SignalsQty;
    protected UILabelInCircle m_StoreQty;
    protected UILabelInCircle m_QuestsQty;
    protected UIButton m_GameTitle;

    #endregion
    #region Properties

    public Dictionary<MenuKind, UINode> Buttons
    {
        get { return m_Buttons; }
    }

    public UIMultiviewButton MultiviewButton { get; protected set; }

    public UIButton SettingsButton
    {
        // Returns null when no Settings entry exists or when the entry is not a UIButton.
        get { return m_Buttons != null && m_Buttons.ContainsKey(MenuKind.Settings) ? m_Buttons[MenuKind.Settings] as UIButton : null; }
    }

    protected abstract Vector2 MessagePivot { get; }
    protected abstract UIMessage.Side MessageSide { get; }

    #endregion

    #region Constructors

    protected UIMenuBar()
    {
    }

    #endregion

    #region Methods

    protected override void DoEnable()
    {
        base.DoEnable();
        // The handler is attached only while the bar is enabled. Removing a newly built delegate
        // works because delegates for the same target and method compare equal.
        EventSink.MessageEnqueue += new MessageEnqueueEventHandler(EventSink_MessageReceive);
    }

    protected override void DoDisable()
    {
        base.DoDisable();
        EventSink.MessageEnqueue -= new MessageEnqueueEventHandler(EventSink_MessageReceive);
    }

    protected virtual void Update()
    {
        // Each counter is optional, and a missing one is skipped.
        if (m_SignalsQty.IsNotNULL())
        {
            m_SignalsQty.Value = UISignals.UnreadCount;
        }

        if (m_StoreQty.IsNotNULL())
        {
            m_StoreQty.Value = UIStore.UnreadCount;
        }

        if(m_QuestsQty.IsNotNULL())
        {
            m_QuestsQty.Value = DailyQuestManager.IncompleteQuests;
        }
    }

    private void EventSink_MessageReceive(MessageReceiveEventArgs _Args)
    {
        // Messages are shown in the account's dialog holder, positioned by the subclass's pivot
        // and side.
        UIMessage.ReceiveMessage(Account.instance.DialogHolder, "message", MessagePivot, MessageSide, _Args);
    }

    private void UnsubscribeAlertEvents()
    {
        NativeDialogController.alertCancelledEvent -= OnAlertCancelled;
        NativeDialogController.alertButtonClickedEvent -= OnAlertButtonClicked;
    }

    /// <summary>
    /// Routes a cancel through the click handler with an empty button name, so the title condition
    /// is restored the same way as for a click.
    /// </summary>
    private void OnAlertCancelled()
    {
        UnsubscribeAlertEvents();
        OnAlertButtonClicked(string.Empty);
    }

    private void OnAlertButtonClicked(string _Button)
    {
        // Unsubscribes first, so one alert triggers this handler only once.
        UnsubscribeAlertEvents();

        m_GameTitle.Condition = true;

        // The site opens only for the localized confirm label or a literal "OK".
        if (_Button.Equals(Language.Get("MENU_BASE_OPENURL_CONFIRM")) || _Button.Equals("OK"))
        {
            Application.OpenURL(AppConfig.SITE_URL);
        }
    }

    #endregion

    #region Events

    protected void ProfileButtonDelegate()
    {
        StatisticManager.LogUIButtonClick("menu_bar_button_profile");

        if (MultiviewManager.instance.CurrentView is MenuProfile)
        {
            MenuMain.Instantiate();
        }
        else
        {
            if (MenuProfile.HasDialog())
            {
                MenuProfile.DestroyDialog();
            }
            else
            {
                MenuProfile.Instantiate();
            }
        }
    }

    protected void StoreButtonDelegate()
    {
        StatisticManager.LogUIButtonClick("menu_bar_button_store");

        if (MultiviewManager.instance.CurrentView is MenuStore)
        {
            MenuMain.Instantiate();
        }
        else
        {
            if (MenuStore.HasDialog())
            {
                MenuStore.DestroyDialog();
            }
            else
            {
                MenuStore.Instantiate(UIStore.PageType.Chips);
            }
        }
    }

    protected void FriendsButtonDelegate()
    {
        StatisticManager.LogUIButtonClick("menu_bar_button_friends");

        if (MultiviewManager.instance.CurrentView is MenuFriends)
        {
            MenuMain.Instantiate();
        }
        else
        {
            if (MenuFriends.HasDialog())
            {
                MenuFriends.DestroyDialog();
            }
            else
            {
                MenuFriends.Instantiate(UIFriends.PageType.Friends);
            }
        }
    }

    protected void SignalsButtonDelegate()
    {
        StatisticManager.LogUIButtonClick("menu_bar_button_messages");

        if (MultiviewManager.instance.CurrentView is MenuSignals)
        {
            MenuMain.Instantiate();
        }
        else
        {
            if (MenuSignals.HasDialog())
            {
                MenuSignals.DestroyDialog();
            }
            else
            {
                MenuSignals.Instantiate(UISignals.PageType.Messages);
            }
        }
    }

    protected void HelpButtonDelegate()
    {
        StatisticManager.LogUIButtonClick("menu_bar_button_help");

        if (MultiviewManager.instance.CurrentView is MenuHelp)
        {
            MenuMain.Instantiate();
        }
        else
        {
            if (MenuHelp.HasDialog())
            {
                MenuHelp.DestroyDialog();
            }
            else
            {
                MenuHelp.Instantiate(null);
            }
        }
    }

    protected void SettingsButtonDelegate()
    {
        StatisticManager.LogUIButtonClick("menu_bar_button_settings");

        if (MultiviewManager.instance.CurrentView is MenuSettings)
        {
            MenuMain.Instantiate();
        }
        else
        {
            if (MenuSettings.HasDialog())
            {
                MenuSettings.DestroyDialog();
            }
            else
            {
                MenuSettings.Instantiate();
            }
        }
    }

    /// <summary>
    /// Unlike the other delegates, this one logs no click, and when quests are already the current
    /// view it instantiates MenuQuests again instead of returning to the main menu.
    /// </summary>
    protected void QuestsButtonDelegate()
    {
        if (MultiviewManager.instance.CurrentView is MenuQuests)
        {
            MenuQuests.Instantiate();
        }
        else
        {
            if (MenuQuests.HasDialog())
            {
                MenuQuests.DestroyDialog();
            }
            else
            {
                MenuQuests.Instantiate();
            }
        }
    }

    protected void SignButtonDelegate()
    {
        MenuUtils.TryExitFromGame();
    }

    protected void OpenURLDelegate()
    {
    }

    #endregion
}
