/*
 * Opens the tournaments lobby, either as a multiview node or, when multiview is off, as a dialog
 * that only higher-level accounts get. One static menu instance is kept. Instantiate first looks
 * for an open tournament table to switch to. In Mode2 it instead inspects the two bottom slots.
 * Otherwise it creates, reattaches or brings forward that instance in a slot chosen by GetSlot.
 * When awoken, the node builds its background, a caption panel, an optional multiview button and
 * the tournament buttons, and Escape leads back to the main menu.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class MenuTournaments : MultiviewNode
{
    /// <summary>
    /// Shared menu instance that Instantiate creates once and then reuses by reattaching or
    /// switching to it.
    /// </summary>
    private static MenuTournaments m_MenuInstance;


    /// <summary>
    /// Adds Input to the base event mask; without it OnProcessEvent would never see the Escape key
    /// press.
    /// </summary>
    public override UIEventType SupportEvents
    {
        get { return base.SupportEvents | UIEventType.Input; }
    }

    /// <summary>
    /// With multiview on, the menu opens via Instantiate in the All slot. Otherwise the dialog
    /// opens only when the account level reaches the remote-config threshold; below it nothing
    /// happens.
    /// </summary>
    public static void InstantiateMenuOrDialog()
    {
        if (Account.instance.EnableMultiview)
        {
            Instantiate(true, MultiviewSlot.All);
        }
        else if (Account.instance.Info.Level >= RemoteConfig.MultiscreenLevelRestriction)
        {
            UIDialogTournaments.Instantiate();
        }
    }

    /// <summary>
    /// _Switch decides whether the manager brings the view to the front. _Slot None lets GetSlot
    /// pick the slot.
    /// </summary>
    public static void Instantiate(bool _Switch = true, MultiviewSlot _Slot = MultiviewSlot.None)
    {
        if (Account.instance.EnableMultiview)
        {
            //first check for already created TournamentLobby
            foreach (var _View in MultiviewManager.instance.Views)
            {
                // Outside Mode2, any open tournament table stands in for the lobby, so the method
                // switches to it (or just returns) and creates no menu.
                if (_View.IsTable() && (_View as Table).Session.Tournament && AppConfig.MULTIVIEW_MODE != Project.MultiviewMode.Mode2)
                {
                    if (_Switch)
                    {
                        MultiviewManager.instance.SwitchToView(_View.Slot);
                    }

                    return;
                }
            }
            // Mode2 works on the two bottom slots. If both hold tables, either one is a tournament
            // table, which gets focus with the left one checked first, or neither is, which shows
            // an error and opens nothing. Only when a bottom slot holds something other than a
            // table does control fall through to the menu creation below.
            if (AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode2)
            {
                var _View = MultiviewManager.instance.GetViewInSlot(MultiviewSlot.BottomLeft);
                var _ViewRight = MultiviewManager.instance.GetViewInSlot(MultiviewSlot.BottomRight);
                if (_View.IsTable() && _ViewRight.IsTable())
                {
                    if (!(_View as Table).Session.Tournament && !(_ViewRight as Table).Session.Tournament)
                    {
                        UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_TOO_MANY_TABLES"), true, UIDialog.BehaviourType.HideIfHidden);
                        StatisticManager.LogErrorMessage("ERROR_TOO_MANY_TABLES");
                    }
                    else
                    {
                        if ((_View as Table).Session.Tournament)
                        {
                            MultiviewManager.instance.SwitchToView(MultiviewSlot.BottomLeft);
                        }
                        else
                        {
                            MultiviewManager.instance.SwitchToView(MultiviewSlot.BottomRight);
                        }
                    }
                    return;
                }
            }
        }
        // The first call builds the view and attaches it in the slot returned by GetSlot.
        if (m_MenuInstance.IsNULL())
        {
            m_MenuInstance = MenuUtils.CreateAndAttachView<MenuTournaments>(GetSlot(_Slot), _Switch);
        }
        else
        {
            // An instance detached from every slot is attached again. One already in a slot is
            // only brought to the front.
            if (MultiviewManager.instance.GetSlotByView(m_MenuInstance) == null) //check if TournamentLobby slot is empty then create view in this slot
            {
                MenuUtils.AttachView(GetSlot(_Slot), m_MenuInstance, _Switch);
            }
            else //otherwise switch to the existing TournamentLobby
            {
                MultiviewManager.instance.SwitchToView(m_MenuInstance.Slot);
            }
        }
    }

    public static void DestroyInstance()
    {
        if (m_MenuInstance.IsNotNULL())
        {
            m_MenuInstance.Remove();
        }
    }

    /// <summary>
    /// The node is created over the camera viewport before CreateViews runs, because CreateViews
    /// sizes every child from RectInLCS.
    /// </summary>
    protected override void DoAwake()
    {
        base.DoAwake();

        Create(UICamera.viewPort);
        CreateViews();
    }

    /// <summary>
    /// Keeps the GameObject's active state in step with the multiview enable and disable callbacks.
    /// </summary>
    protected override void OnEnableView()
    {
        base.OnEnableView();
        gameObject.SetActive(true);
    }

    protected override void OnDisableView()
    {
        base.OnDisableView();
        gameObject.SetActive(false);
    }

    public override void OnProcessEvent(UIEvent _Event)
    {
        base.OnProcessEvent(_Event);

        // Escape opens the main menu and marks the event used so later handlers ignore it.
        if (_Event.Type == UIEventType.Input)
        {
            if (_Event.KeyCode == KeyCode.Escape)
            {
                MenuMain.Instantiate();
                UseEvent(_Event);
            }
        }
    }

    private void CreateViews()
    {
        UIUtils.CreateBackground(this, UIUtils.EBackroundType.Main);

        // On HD the whole content block is shifted down by 64 units.
        var _AdditionalY = AppConfig.IS_HD ? 64 : 0;
        var _TnContent = UINode.Create(this, "TnContent", new Rect(0.0f, _AdditionalY, RectInLCS.width, RectInLCS.height), false);
        // The top panel is inset 10 units on every side, hence the width minus 20, and is 76 units
        // high.
        var _BackPanelInfo = new Rect(10.0f, 10.0f, RectInLCS.width - 20.0f, 76.0f);
        var _TnTopPanel = UINode.Create(_TnContent, "top_panel", _BackPanelInfo, false);
        UIImage.Create(_TnTopPanel, "top_panel_img", _TnTopPanel.RectInLCS, UIRender.GetStyle("tournaments_top_panel"));
        UIText.Create(_TnTopPanel, "top_panel_label", _TnTopPanel.RectInLCS, Language.Get("TOURNAMENTS_MAIN_CAPTION"),
           UIRender.GetStyle("tournaments_top_panel_label"));
        // The multiview button is added only on non-HD builds with multiview enabled.
        if (Account.instance.EnableMultiview && !AppConfig.IS_HD)
        {     
            var _ScreenBehaviorNode = UINode.Create(_TnTopPanel, "multi_view_button_node", new Rect(0.0f, -10.0f, RectInLCS.width, RectInLCS.height), false);
            UIMultiviewButton.Create(_ScreenBehaviorNode, "multi_view_button", new Rect(_TnTopPanel.RectInLCS.width - 118.0f, -23.0f, 120.0f, 120.0f),
                UIRender.GetStyle("screens_button"), UIButtonHoverModificator.AppearingEffect, true, false);
        }

        UITournamentButtons.Create(_TnContent, RectInLCS, null, false);
    }

    /// <summary>
    /// Example: with _Slot None in Mode2 and a table in BottomLeft, the result is BottomRight. With
    /// anything else in BottomLeft, or in any other mode, it stays BottomLeft. An explicit slot
    /// always wins.
    /// </summary>
    private static MultiviewSlot GetSlot(MultiviewSlot _Slot)
    {
        var _ResultSlot = MultiviewSlot.BottomLeft;
        if (_Slot != MultiviewSlot.None)
        {
            //If the user wants to open menu in the given slot then just return it
            _ResultSlot = _Slot;
        }
        else if (AppConfig.MULTIVIEW_MODE == Project.MultiviewMode.Mode2)
        {
            //If we didn't get explicitly specified slot to open menu on, then let's check if
            //BL slot is already occupied by a table and put a menu in BR slot
            if (MultiviewManager.instance.GetViewInSlot(_ResultSlot).IsTable())
            {
                _ResultSlot = MultiviewSlot.BottomRight;
            }
        }
        
        return _ResultSlot;
    }
}
