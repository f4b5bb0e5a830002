/*
 * Shows a complaint dialog about one player: a profile summary and four buttons for avatar,
 * status, behaviour and trading complaints, each sent through ComplaintManager with CloseDialog as
 * its completion callback. The dialog and the player are held in static fields, so a new call
 * replaces both, and DrawContent and CloseDialog work on whatever was stored last.
 */
using UnityEngine;
using System;

public class UIDialogComplain
{
    private static UIDialogModal m_Dialog;
    private static PlayerInfo m_PlayerInfo;

    /// <summary>
    /// Styles are looked up on each access rather than cached.
    /// </summary>
    private static UIStyle ActiveStyle { get { return UIRender.GetStyle("complain_button"); } }
    private static UIStyle InactiveStyle { get { return UIRender.GetStyle("complain_button_inactive"); } }

    public static void Instantiate(PlayerInfo _PlayerInfo)
    {
        m_PlayerInfo = _PlayerInfo;

        Action close = delegate() {
            if (m_Dialog.IsNotNULL())
                m_Dialog.Remove(false);
        };

        m_Dialog = UIDialogModal.Instantiate(
            "DialogComplain",
            new UISize(530, 440),
            delegate (Rect _DialogRect)
            {
                // m_PlayerInfo is assigned before this call, so DrawContent can read it.
                return UIWindowFrame.Create(null, "window", _DialogRect, DrawContent, close);
            },
            true,
            null,
            UIPriority.Dialog,
            UIDialog.BehaviourType.HideIfHidden);
    } // Instantiate

    private static Rect DrawContent(UINode _Frame, Rect _FrameRect)
    {
        UIImage.Create(_Frame, "exclamation_sign", new Rect( 40, 20, 40, 34 ), UIRender.GetStyle("error_icon_complain"));
        UIText.Create(
                _Frame,
                "title",
                new Rect(_FrameRect.x + 50, _FrameRect.y, _FrameRect.width - 100, 50),
                Language.Get("POKER_COMPLAIN_TITLE"),
                UIRender.GetStyle("complain_title"));

        // The inner frame sits 20 px in from each side, 60 px below the top and is 150 px high;
        // the buttons below it form two columns 240 px apart and two rows 70 px apart.
        Rect FrameRect = new Rect(_FrameRect.x + 20f, _FrameRect.y + 60, _FrameRect.width - 40f, 150f);
        UIUtils.CreateInnerFrame(_Frame, FrameRect, null, Account.instance.EnableMultiview);

        UIPlayerProfileLite.Create(_Frame, "player_avatar", new Rect(FrameRect.x + 10, FrameRect.y + 10, 460, 130), m_PlayerInfo, PlayerInfo.PropertyFlag.Nick | PlayerInfo.PropertyFlag.Amount | PlayerInfo.PropertyFlag.Location);

        // The avatar and status buttons use the inactive style and ignore clicks when the player
        // has no avatar or status text; the behaviour and trading buttons always act.
        UIButton.Create(_Frame, "complain_button",
            new Rect(FrameRect.x - 5, FrameRect.y + 160, 230, 70), Language.Get("POKER_COMPLAIN_AVATAR"),
            string.IsNullOrEmpty(m_PlayerInfo.Avatar) ? InactiveStyle : ActiveStyle,
            delegate () { 
                if(!string.IsNullOrEmpty(m_PlayerInfo.Avatar))
                    ComplaintManager.instance.Complain(m_PlayerInfo, ComplaintManager.ComplaintType.Avatar, CloseDialog); 
            });

        UIButton.Create(_Frame, "complain_button",
            new Rect(FrameRect.x + 235, FrameRect.y + 160, 230, 70), Language.Get("POKER_COMPLAIN_STATUS"),
            string.IsNullOrEmpty(m_PlayerInfo.Status) ? InactiveStyle : ActiveStyle,
            delegate () { 
                if(!string.IsNullOrEmpty(m_PlayerInfo.Status))
                    ComplaintManager.instance.Complain(m_PlayerInfo, ComplaintManager.ComplaintType.Status, CloseDialog); 
            });

        UIButton.Create(_Frame, "complain_button",
            new Rect(FrameRect.x - 5, FrameRect.y + 230, 230, 70), Language.Get("POKER_COMPLAIN_BEHAVE"),
            ActiveStyle,
            delegate () { ComplaintManager.instance.Complain(m_PlayerInfo, ComplaintManager.ComplaintType.Behave, CloseDialog); });

        UIButton.Create(_Frame, "complain_button",
            new Rect(FrameRect.x + 235, FrameRect.y + 230, 230, 70), Language.Get("POKER_COMPLAIN_TRADING"),
            ActiveStyle,
            delegate () { ComplaintManager.instance.Complain(m_PlayerInfo, ComplaintManager.ComplaintType.Trading, CloseDialog); });

        // Returns the given rect unchanged, so the frame keeps its full size.
        return _FrameRect;
    }

    private static void CloseDialog()
    {
        if (m_Dialog.IsNotNULL())
            m_Dialog.Remove(false);
    }
}
