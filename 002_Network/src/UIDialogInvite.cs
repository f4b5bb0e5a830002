/*
 * Opens the invite dialog for a named invite, loading the invite list through InviteManager first.
 * If no entry matches, or if the other load callback runs, it falls back to the friends menu on
 * its invite page. The second overload builds a 918x623 modal around a UIInvite panel for one
 * InviteInfo and returns it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIDialogInvite
{
    #region Public Methods
    public static void Instantiate(string _Name)
    {
        InviteManager.LoadInviteInfo((List<InviteInfo> _Info) =>
        {
                UIDialogModal dialog = null;
                // Every entry whose Name equals _Name opens a dialog, and dialog keeps the one
                // from the last match.
                foreach (var info in _Info)
                {
                    if (info.Name == _Name)
                    {
                        dialog  = UIDialogInvite.Instantiate(info);
                    }
                }

                // When nothing matches, dialog stays null and the friends menu opens instead.
                if (dialog.IsNULL())
                {
                    MenuFriends.Instantiate(UIFriends.PageType.Invite, null, false);
                }
        },
        () =>
        {
            // The other callback given to LoadInviteInfo takes the same fallback.
            MenuFriends.Instantiate(UIFriends.PageType.Invite, null, false);
        }
            );
    }

    public static UIDialogModal Instantiate(InviteInfo _Info)
    {
        UIDialogModal dialog = null;
        Action close = () =>
        {
            if (dialog.IsNotNULL())
            {
                dialog.Remove();
            }
        };
        dialog = UIDialogModal.Instantiate(UIInvite.ID, new UISize(918f, 623f), (_DialogRect) =>
        {
            return UIWindowFrame.Create(null, "window",
                                        _DialogRect,
                                        (_Frame, _FrameRect) =>
                                        {
                                            UIInvite content = UIInvite.Create(_Frame, "avatar", _FrameRect, _Info);
                           return content.Rect;
                                        }, close);
        });
        return dialog;
    }
    #endregion
}
