/*
 * Builds a 900 by 500 modal dialog in the account's dialog holder, showing the tournament buttons
 * inside a window frame. One close action removes the dialog and is handed to both the frame and
 * the buttons. Instantiate returns the dialog without showing any other content.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIDialogTournaments
{
    public static string ID
    {
        // The identifier passed to UIDialogModal.Instantiate for this dialog.
        get { return "UIDialogTournaments"; }
    }
    //-----------------------------------------------------------------------------------
    
    public static UIDialogModal Instantiate()
    {
        // Declared before the lambda so that close_action captures the variable, not its current
        // null value; it reads Out when it runs, after the assignment below.
        UIDialogModal Out     =   null;

        Action close_action = () =>
        {
            // Guards a close request that arrives while Out is still null or after the dialog is
            // gone.
            if (Out.IsNotNULL())
            {
                Out.Remove(false);
            }
        };

        Out =   UIDialogModal.Instantiate(ID
                                , Account.instance.DialogHolder
                                , new UISize(900f, 500f)
                                , (Rect _DialogRect)=>
                                {
                                    return UIWindowFrame.Create
                                    (   null
                                        , "window_frame"
                                        , _DialogRect
                                        , (UINode _Frame, Rect _FrameRect)=>
                                        {
                                            UIStyle wf_style            = UIUtils.GetWindowFrameStyle(true);
                                            Rect frame_rect             = _FrameRect;
                                            // The frame style's bottom border is subtracted, so
                                            // the inner frame ends above the bottom edge of the
                                            // frame art.
                                            frame_rect.height           = frame_rect.height - wf_style.Border.bottom;
                                            UIUtils.CreateInnerFrame(_Frame, frame_rect, (Rect _InnerRect)=>
                                                {
                                                    UITournamentButtons.Create(_Frame, _InnerRect, close_action, true);
                                                }, false);
                                            // The frame builder returns the full frame rect, not
                                            // the shortened inner one.
                                            return _FrameRect;
                                        }
                                        , close_action);
                                }
                                , true
                                , null
                                , UIPriority.Dialog
                                , null
                                , UIDialog.BehaviourType.HideIfHidden
                                , null
                                , 3f);

        return Out;
    }
}
