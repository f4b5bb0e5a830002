/*
 * Builds the general transaction modal: a 625x425 dialog under the account's DialogHolder. Its
 * orange-styled window frame holds a UIGeneralTransaction panel showing a caption, a text and a
 * value. The two overloads differ only in the panel they request. The first adds an action button
 * with its text and callback, plus a flag for the default close button, while the second has no
 * action. Both share one close action between the panel and the frame, forward the return
 * callback, show callback and behaviour type to the modal, and return the modal to the caller.
 */
using System;
using UnityEngine;


public class UIDialogGeneralTransaction
{
    #region Properties
    /// <summary>
    /// Both overloads use this as the dialog ID.
    /// </summary>
    public static string ID { get { return "UIDialogGeneralTransaction"; } }
    #endregion

    #region Public Methods
    /// <summary>
    /// By default the behaviour is HideIfHidden, there are no show or return callbacks, and the
    /// default close button is shown.
    /// </summary>
    public static UIDialogModal Instantiate(
        string _Caption, string _Text, string _ActionButtonText, string _Value, Action _Action, 
        UIDialog.BehaviourType _BehaviourType = UIDialog.BehaviourType.HideIfHidden, Action _ShowAction = null,
        Action _Return = null, bool _ShowDefaultCloseButton = true)
    {
        // Null until UIDialogModal.Instantiate returns; close checks it, so a call made before
        // then removes nothing.
        UIDialogModal dialog = null;
        Action close = () =>
        {
            if (dialog.IsNotNULL())
            {
                dialog.Remove();
            }
        };
        // Besides the ID and size, the account's DialogHolder is passed to the modal.
        dialog = UIDialogModal.Instantiate(ID, Account.instance.DialogHolder, new UISize(625f, 425f),
                                           (_DialogRect) =>
                                           {
                                               return UIWindowFrame.Create(null,
                                                                           "Window_GeneralTransaction",
                                                                           _DialogRect,
                                                                           (_Frame, _FrameRect) =>
                                                                           {
                                                                               // The panel receives the action and its button text,
                                                                               // the same close action the frame gets, and
                                                                               // _ShowDefaultCloseButton unchanged.
                                                                               UIGeneralTransaction dialogContent =
                                                                                   UIGeneralTransaction.Create(
                                                                                       _Frame,
                                                                                       _FrameRect, _Caption, _Text,
                                                                                       _Value,
                                                                                       _ActionButtonText, _Action,
                                                                                       close,
                                                                                       _ShowDefaultCloseButton);
                                                                               // The panel's Rect is handed back to the frame that
                                                                               // built it.
                                                                               return dialogContent.Rect;
                                                                           },
                                                                           close,
                                                                           UIRender.GetStyle("dialog_orange"), true,
                                                                           true);
                                           },
                                           true, _Return, UIPriority.Dialog, _ShowAction, _BehaviourType);
        return dialog;
    }

    /// <summary>
    /// This overload has no action button: the panel gets only the caption, text, value and close
    /// action.
    /// </summary>
    public static UIDialogModal Instantiate(
       string _Caption, string _Text, string _Value,
       UIDialog.BehaviourType _BehaviourType = UIDialog.BehaviourType.HideIfHidden, Action _ShowAction = null,
       Action _Return = null)
    {
        // Same capture pattern as the first overload; close is a no-op while this is still null.
        UIDialogModal dialog = null;
        Action close = () =>
        {
            if (dialog.IsNotNULL())
            {
                dialog.Remove();
            }
        };
        dialog = UIDialogModal.Instantiate(ID, Account.instance.DialogHolder, new UISize(625f, 425f),
                                           (_DialogRect) =>
                                           {
                                               return UIWindowFrame.Create(null,
                                                                           "Window_GeneralTransaction",
                                                                           _DialogRect,
                                                                           (_Frame, _FrameRect) =>
                                                                           {
                                                                               // close is the panel's only callback here.
                                                                               UIGeneralTransaction dialogContent =
                                                                                   UIGeneralTransaction.Create(
                                                                                       _Frame,
                                                                                       _FrameRect, _Caption, _Text,
                                                                                       _Value,
                                                                                       close);
                                                                               return dialogContent.Rect;
                                                                           },
                                                                           close,
                                                                           UIRender.GetStyle("dialog_orange"), true,
                                                                           true);
                                           },
                                           true, _Return, UIPriority.Dialog, _ShowAction, _BehaviourType);
        return dialog;
    }
    #endregion
}
