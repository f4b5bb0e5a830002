/*
 * Builds a tournaments button panel node filling the given rect. After creating the node, it works
 * out a button size of 348 by 296, a margin and a vertical position. With _OnlyButtons these
 * center the buttons in the rect; otherwise a fixed margin of 45 and y of 150 are used.
 */
using UnityEngine;

public class UITournamentButtons : UINode
{
    public static UITournamentButtons Create(
        UINode _Group,
        Rect _Rect,
        System.Action _Close,
        bool _OnlyButtons)
    {
        var _View = UITools.CreateObject<UITournamentButtons>(_Group, "tournamentButtons");
        _View.Create(_Rect, _Close, _OnlyButtons);

        return _View;
    }

    private void Create(
        Rect _Rect,
        System.Action _Close,
        bool _OnlyButtons)
    {
        Create(_Rect);

        const float _BUTTON_WIDTH = 348.0f;
        const float _BUTTON_HEIGHT = 296.0f;
        const float _BUTTON_Y = 150.0f;

        var _ButtonSize = new UISize(_BUTTON_WIDTH, _BUTTON_HEIGHT);
        // Example: a rect 1000 wide gives 0.5 * (1000 - 696) / 3, about 50.7, as the margin.
        var _ButtonMargin = _OnlyButtons ? 0.5f*(RectInLCS.width - _ButtonSize.width*2.0f)/3.0f : 45.0f;
        // Example: a rect 600 high gives 0.5 * (600 - 296) = 152, centering the buttons
        // vertically.
        var _ButtonY = _OnlyButtons ? 0.5f*(RectInLCS.height - _ButtonSize.height) : _BUTTON_Y;
    }
}
