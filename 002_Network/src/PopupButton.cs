using System;

/// <summary>
/// One choice of a UIPopupBaloon: its caption and what a tap on it does.
/// </summary>
public class PopupButton
{
    public string Caption;

    public Action Action;
}
