/*
 * Lays out the body of a confirm-one-action dialog about another player: the avatar on the left,
 * the question to its right, and one centred button below. Create sets a fixed height for the
 * node, and the button's handler closes the dialog first and then runs the caller's action.
 */
using System;
using UnityEngine;

/// <summary>
/// The content of the add-friend and remove-friend dialogs: the player's avatar, the question
/// and a button of _ButtonType that closes the dialog and runs _Action.
/// </summary>
public class UIBuddy : UINode
{
    private const float AVATAR_SIZE = 150f;
    private const float BUTTON_HEIGHT = 72f;

    public static UIBuddy Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, string _Text, string _ButtonText, Action _Action, Action _Close,
        UIContentButton.ButtonType _ButtonType)
    {
        UIBuddy buddy = UITools.CreateObject<UIBuddy>(_Group, _ID);
        buddy.Create(_Rect, _Player, _Text, _ButtonText, _Action, _Close, _ButtonType);
        return buddy;
    }

    public void Create(Rect _Rect, PlayerInfo _Player, string _Text, string _ButtonText, Action _Action, Action _Close, UIContentButton.ButtonType _ButtonType)
    {
        // The given height is ignored. The node is always 150 + 72 + 20 = 242 units tall, enough
        // for the avatar row, a 20-unit gap and the button row.
        base.Create(new Rect(_Rect.x, _Rect.y, _Rect.width, AVATAR_SIZE + BUTTON_HEIGHT + 20f));
        UIPlayerAvatar.Create(this, "avatar", new Rect(0f, 0f, AVATAR_SIZE, AVATAR_SIZE), _Player);
        // The text starts 20 units right of the avatar and fills the rest of the width, taking the
        // avatar's height.
        UIText.Create(this, "text", new Rect(AVATAR_SIZE + 20f, 0f, RectInLCS.width - AVATAR_SIZE - 20f, AVATAR_SIZE), _Text, UIRender.GetStyle("dialog_text"));
        // The button area has the default width, is centred horizontally and sits under the avatar
        // after the same 20-unit gap.
        Rect area = new Rect(RectInLCS.width * 0.5f - UIContentButton.DEFAULT_AREA_WIDTH * 0.5f, AVATAR_SIZE + 20f, UIContentButton.DEFAULT_AREA_WIDTH, BUTTON_HEIGHT);
        UIButton.Create(this, "button", UIContentButton.GetButtonRect(area), _ButtonText, _ButtonType.ToStyle(), () =>
        {
            // Both callbacks are optional. Close always runs first, so the action runs after the
            // dialog has been dismissed.
            if (_Close != null)
                _Close();
            if (_Action != null)
                _Action();
        }, UIButtonHoverModificator.AppearingEffect);
    }
}
