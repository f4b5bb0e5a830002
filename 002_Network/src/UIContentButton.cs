/*
 * Describes one content button by style type, text, click action and hot key, and derives the
 * button's drawing rectangle from its layout area.
 */
using System;
using UnityEngine;

public struct UIContentButton
{
    public enum ButtonType
    {
        Neutral,
        Positive,
        Negative
    }

    public const float DEFAULT_AREA_WIDTH = 244.0f;
    public const float DEFAULT_AREA_HEIGHT = 72.0f;

    public ButtonType Type;
    public string Text;
    public Action Delegate;
    public KeyCode HotKey;

    public static Rect GetButtonRect(Rect _Area)
    {
        // Removes 15 from the left and right and 10 from the top and bottom, so a default 244x72
        // area yields a 214x52 button.
        return new RectOffset(15, 15, 10, 10).Remove(_Area);
    }
}
