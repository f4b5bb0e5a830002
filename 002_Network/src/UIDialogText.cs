/*
 * Builds modal text dialogs, each a window frame holding a text page with a title, a message and
 * buttons. The first Instantiate does all the work, and every other overload forwards to it. The
 * others fill in a 740 by 100 size, a single localized OK button, or a fixed behaviour type.
 * _CanClose controls both the frame's close action and the modal's own flag, and _CanAutoHide
 * decides whether an auto-hide predicate is passed.
 */
using UnityEngine;
using System;


public class UIDialogText : object
{
    /// <summary>
    /// Defaults for the optional parameters below; they are consts so they can serve as default
    /// argument values.
    /// </summary>
    const bool CANCLOSE_DEFAULT = true;
    const bool CANAUTOHIDE_DEFAULT = false;
    const UIPriority PRIORITY_DEFAULT = UIPriority.Dialog;
    const UIDialog.BehaviourType BEHAVIOUR_DEFAULT = UIDialog.BehaviourType.HideIfHidden;


    public static UIDialogModal Instantiate(string _ID, UISize _Size, string _Title, string _Message, UIContentButton[] _Buttons, bool _CanClose = CANCLOSE_DEFAULT, UIPriority _Priority = PRIORITY_DEFAULT, UIDialog.BehaviourType _BehaviourType = BEHAVIOUR_DEFAULT, bool _CanAutoHide = CANAUTOHIDE_DEFAULT)
    {
        UIDialogModal Dialog = null;

        // Captures Dialog by reference, so it removes the dialog assigned below; IsNotNULL skips
        // removal when the dialog is absent.
        Action Close = delegate
        {
            if (Dialog.IsNotNULL())
            {
                Dialog.Remove();
            }
        };
        // Passed to the modal only when _CanAutoHide is true, and it returns true unconditionally.
        Func<bool> AutoHide = () => { return true; };

        Dialog = UIDialogModal.Instantiate(_ID, _Size, (rect) =>
         {
             // With _CanClose false the frame receives null instead of Close, while the text page
             // still receives Close for its own use.
             return UIWindowFrame.Create(null, "window", rect,
                    (frame, content_rect) =>
                    {
                        UITextPage content = UITextPage.Create(frame, "text_page", content_rect, UIContentStyle.Modal, _Title, _Message, _Buttons, Close);
                        return content.Rect;
                    }, _CanClose ? Close : null);
         }, _CanClose, null, _Priority, _BehaviourType, _CanAutoHide ? AutoHide : null);

        return Dialog;
    }

    public static UIDialogModal Instantiate(string _ID, string _Title, string _Message, UIContentButton[] _Buttons, bool _CanClose = CANCLOSE_DEFAULT, UIPriority _Priority = PRIORITY_DEFAULT, UIDialog.BehaviourType _BehaviourType = BEHAVIOUR_DEFAULT, bool _CanAutoHide = CANAUTOHIDE_DEFAULT)
    {
        return Instantiate(_ID, new UISize(740, 100), _Title, _Message, _Buttons, _CanClose, _Priority, _BehaviourType, _CanAutoHide);
    }

    /// <summary>
    /// Single OK button that runs _Delegate; the behaviour type stays at the HideIfHidden default.
    /// </summary>
    public static UIDialogModal Instantiate(string _ID, string _Title, string _Message, Action _Delegate, bool _CanClose = CANCLOSE_DEFAULT, bool _CanAutoHide = CANAUTOHIDE_DEFAULT)
    {
        return Instantiate(_ID, new UISize(740, 100), _Title, _Message,
                       new UIContentButton[] {
                        new UIContentButton() { Text = Language.Get("GENERAL_OK"), Delegate = _Delegate }
                    }, _CanClose, _Priority: PRIORITY_DEFAULT, _CanAutoHide: _CanAutoHide);
    }

    /// <summary>
    /// Single OK button with no delegate, and the caller may choose the behaviour type.
    /// </summary>
    public static UIDialogModal Instantiate(string _ID, string _Title, string _Message, bool _CanClose = CANCLOSE_DEFAULT, UIDialog.BehaviourType _BehaviourType = BEHAVIOUR_DEFAULT, bool _CanAutoHide = CANAUTOHIDE_DEFAULT)
    {
        return Instantiate(_ID, new UISize(740, 100), _Title, _Message,
                       new UIContentButton[] {
                        new UIContentButton() { Text = Language.Get("GENERAL_OK") }
                    }, _CanClose, _Priority: PRIORITY_DEFAULT, _BehaviourType: _BehaviourType, _CanAutoHide: _CanAutoHide);
    }

    /// <summary>
    /// Like the overload above but with a caller-chosen size instead of 740 by 100.
    /// </summary>
    public static UIDialogModal Instantiate(string _ID, string _Title, string _Message, UISize _Size, bool _CanClose = CANCLOSE_DEFAULT, bool _CanAutoHide = CANAUTOHIDE_DEFAULT)
    {
        return Instantiate(_ID, _Size, _Title, _Message,
                       new UIContentButton[] {
                        new UIContentButton() { Text = Language.Get("GENERAL_OK") }
                    }, _CanClose, _Priority: PRIORITY_DEFAULT, _CanAutoHide: _CanAutoHide);
    }

    /// <summary>
    /// Unlike the other overloads, this one forces BehaviourType.Nothing instead of the
    /// HideIfHidden default.
    /// </summary>
    public static UIDialogModal Instantiate(string _ID, string _Title, string _Message, UIContentButton[] _Buttons, UIPriority _Priority, bool _CanClose = CANCLOSE_DEFAULT, bool _CanAutoHide = CANAUTOHIDE_DEFAULT)
    {
        return Instantiate(_ID, new UISize(740, 100), _Title, _Message, _Buttons, _CanClose, _Priority, UIDialog.BehaviourType.Nothing, _CanAutoHide);
    }
}
