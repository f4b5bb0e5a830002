using UnityEngine;

/// <summary>
/// Builds the SD lobby's mini buttons.
/// </summary>
public static class UIMiniButtonsSD
{
    public static UIMiniButtons Create(UINode _Group, string _ID, Rect _Rect, int _ButtonWidth, int _Margin)
    {
        UIMiniButtons buttons = UITools.CreateObject<UIMiniButtons>(_Group, _ID);
        buttons.Create(_Rect, _ButtonWidth, _Margin);
        return buttons;
    }
}
