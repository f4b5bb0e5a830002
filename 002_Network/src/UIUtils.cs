/*
 * Builds composite UI pieces from styles looked up through UIRender: screen backgrounds, two-state
 * toggles and settings rows built on them, separators, inner frames, help lines, dialog frames
 * with close buttons, and chip images. Most builders only create child nodes under the given
 * parent and return nothing, or the node or rectangle the caller needs to keep. Several choices
 * depend on global flags such as the HD configuration and the account's VIP setting. The file also
 * holds coordinate conversions between a node's own space and its parent's space, and a greedy
 * split of an amount into chip style names.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class UIUtils
{
    public enum EBackroundType
    {
        Main,
        Lobby
    }

    public static UIBackground CreateBackground(UINode _Group, EBackroundType _Type)
    {
        switch (_Type)
        {
            case EBackroundType.Main:
                string spotName = "menu_background_spot";

                if (Account.instance.EnableVipSkin)
                    spotName += "@vip";

                return UIBackground.Create(_Group, "background", UICamera.viewPort, UIRender.GetStyle("menu_background_tile"), spotName);

            case EBackroundType.Lobby: return UIBackground.Create(_Group, "background", UICamera.viewPort, UIRender.GetStyle(AppConfig.IS_HD ? "lobby_background_tile_hd" : "lobby_background_tile"), "lobby_background_spot");
        }

        return null;
    }

    /// <summary>
    /// Receives the requested new value and returns whether the change is accepted.
    /// </summary>
    public delegate bool SwitchAction(bool _Value);

    public static UINode CreateToggle(UINode _Parent, Rect _Rect, bool _Enable, SwitchAction _SwitchAction)
    {
        var dummy = default(UIButton);
        return CreateToggle(_Parent, _Rect, _Enable, _SwitchAction, out dummy);
    }

    /// <summary>
    /// Builds a container covering the parent's local rect with two nodes at _Rect, of which
    /// exactly one is active: the first while the value is false, showing the GENERAL_OFF label
    /// shifted right by 30, the second while true, showing GENERAL_ON shifted left by 30. _OnButton
    /// returns the first node's button.
    /// </summary>
    public static UINode CreateToggle(UINode _Parent, Rect _Rect, bool _Enable, SwitchAction _SwitchAction, out UIButton _OnButton)
    {
        bool toggled = _Enable;

        UIStyle toggleStyle = UIRender.GetStyle("settings_toggle");

        UINode container = UINode.Create(_Parent, "toggle.node", new Rect(0, 0, _Parent.RectInLCS.width, _Parent.RectInLCS.height), false);

        // Hover reuses the normal image, so hovering doesn't swap the image; the second style
        // shows the active image in normal and hover states.
        UIStyle styleEnable = new UIStyle(toggleStyle);
        styleEnable.StateHover.ImageName = styleEnable.StateNormal.ImageName;

        UIStyle styleDisable = new UIStyle(toggleStyle);
        styleDisable.StateHover.ImageName = styleDisable.StateActive.ImageName;
        styleDisable.StateNormal.ImageName = styleDisable.StateActive.ImageName;

        UINode enabledToggle = UINode.Create(container, "toggle.enabled.node", _Rect, false);
        UINode disabledToggle = UINode.Create(container, "toggle.disabled.node", _Rect, false);

        // Both buttons share this action and the captured toggled flag; it asks the callback with
        // the opposite value and flips state and visibility only when the callback returns true.
        // Nodes rejected by IsNotNULL or without a gameObject are skipped.
        Action OnAction = () =>
        {
            if (_SwitchAction(!toggled))
            {
                toggled = !toggled;

                if (enabledToggle.IsNotNULL() && enabledToggle.gameObject != null)
                    enabledToggle.gameObject.SetActive(!toggled);

                if (disabledToggle.IsNotNULL() && disabledToggle.gameObject != null)
                    disabledToggle.gameObject.SetActive(toggled);
            }
        };

        _OnButton = UIButton.Create(enabledToggle, "toggle.button.enable", new Rect(0, 0, enabledToggle.RectInLCS.width, enabledToggle.RectInLCS.height), string.Empty, styleEnable, OnAction, UIButtonHoverModificator.DarkeningEffect);

        UIButton.Create(disabledToggle, "toggle.button.disable", new Rect(0, 0, disabledToggle.RectInLCS.width, disabledToggle.RectInLCS.height), string.Empty, styleDisable, OnAction, UIButtonHoverModificator.DarkeningEffect);

        UIText labelOn = UIText.Create(enabledToggle, "toggle_label_on", enabledToggle.RectInLCS, Language.Get("GENERAL_OFF"), UIRender.GetStyle("settings_toggle_label"));
        labelOn.Color = Color.white;
        labelOn.Offset = new Vector2(30, labelOn.Offset.y);

        UIText labelOff = UIText.Create(disabledToggle, "toggle_label_on", disabledToggle.RectInLCS, Language.Get("GENERAL_ON"), UIRender.GetStyle("settings_toggle_label"));
        labelOff.Color = Color.white;
        labelOff.Offset = new Vector2(-30, labelOff.Offset.y);

        // Sets the starting visibility from _Enable, matching the rule the action keeps.
        enabledToggle.gameObject.SetActive(!toggled);
        disabledToggle.gameObject.SetActive(toggled);

        return container;
    }

    /// <summary>
    /// Height of one row of a settings page (CreateSettingsRow).
    /// </summary>
    public const float SETTINGS_ROW_HEIGHT = 60f;

    private const float SETTINGS_TOGGLE_WIDTH = 144f;

    /// <summary>
    /// One row of a settings page at _Y in _Parent: the label on the left and a toggle at the
    /// right edge that reports each new value to _Changed.
    /// </summary>
    public static void CreateSettingsRow(UINode _Parent, string _ID, float _Y, string _LabelKey, bool _Value, Action<bool> _Changed)
    {
        // Label starts at x 20 and ends 60 before the toggle; the 144x44 toggle sits 20 from the
        // right edge, 8 below the row top. Parent width 600 gives label 20..416 and toggle
        // 436..580. The callback always returns true, so every click flips.
        float width = _Parent.RectInLCS.width;
        UIText.Create(_Parent, _ID + "_label", new Rect(20f, _Y, width - SETTINGS_TOGGLE_WIDTH - 60f, SETTINGS_ROW_HEIGHT), Language.Get(_LabelKey), UIRender.GetStyle("settings_param_label"));
        UINode area = UINode.Create(_Parent, _ID, new Rect(width - SETTINGS_TOGGLE_WIDTH - 20f, _Y + 8f, SETTINGS_TOGGLE_WIDTH, 44f));
        CreateToggle(area, area.RectInLCS, _Value, _NewValue =>
        {
            _Changed(_NewValue);
            return true;
        });
    }

    /// <summary>
    /// Width comes from the separator sprite; only x, y and height of _Rect are used.
    /// </summary>
    public static void CreateVertBorderSeparator(UINode _Parent, Rect _Rect)
    {
        UIStyle style = UIRender.GetStyle("lobby_border_separator_v");

        UIImage.Create(_Parent, "border_separator_v", new Rect(_Rect.x, _Rect.y, style.SpriteSize.width, _Rect.height), style);
    }

    public static void CreateVertButtonSeparator(UINode _Parent, Rect _Rect)
    {
        UIStyle style = UIRender.GetStyle("lobby_button_separator_v");

        UIImage.Create(_Parent, "button_separator_v", new Rect(_Rect.x, _Rect.y, style.SpriteSize.width, _Rect.height), style);
    }

    /// <summary>
    /// Creates the tile inside the style's padding, then the caller's content for that inner rect,
    /// then the frame over the full rect, in this order.
    /// </summary>
    public static void CreateInnerFrame(UINode _Parent, Rect _Rect, Action<Rect> _Inner = null, bool _ForMultiview = false)
    {
        UIStyle style = _ForMultiview ? UIRender.GetStyle("menu_inner_frame_multiview") : UIRender.GetStyle("menu_inner_frame");

        Rect innerRect = style.Padding.Remove(_Rect);

        UIImage.Create(_Parent, "inner_frame_background", innerRect, UIRender.GetStyle("menu_inner_tile"));

        if (_Inner != null)
        {
            _Inner(innerRect);
        }

        UIFrame.Create(_Parent, "inner_frame", _Rect, style);
    }

    public static void CreateHelp(UINode _Parent, Rect _Rect, string _Text, Action _Action = null)
    {
        // A 38x38 icon centred vertically at the left; the text starts 46 in, leaving 8 after the
        // icon. Height 60 puts the icon at y + 11.
        Rect iconRect = new Rect(_Rect.x, _Rect.y + (_Rect.height - 38) / 2, 38, 38);
        Rect tipsRect = new Rect(_Rect.x + 46, _Rect.y, _Rect.width - 46, _Rect.height);

        UIImage.Create(_Parent, "help", iconRect, UIRender.GetStyle("help_icon"));
        UIText.Create(_Parent, "help_tips", tipsRect, _Text, UIRender.GetStyle("help_tips"));

        // A button covering the whole rect is added only when an action is given; its content
        // offset is shifted left by half the rect width minus x, plus half the icon width plus 3.
        if (_Action != null)
        {
            UIStyle buttonStyle = new UIStyle(UIRender.GetStyle("help_support_button"));
            buttonStyle.ContentOffset = new Vector2(-(_Rect.width * 0.5f - _Rect.x) - UIRender.GetStyle("help_icon").SpriteSize.width * 0.5f - 3, buttonStyle.ContentOffset.y);

            UIButton.Create(_Parent, "help_button", _Rect, string.Empty, buttonStyle, _Action, UIButtonHoverModificator.AppearingEffect);
        }
    }

    /// <summary>
    /// Builds background, optional tile and rays (skipped when null or UIStyle.none) and the frame
    /// inside a resizable node. ret is set inside the callback, so it remains an empty Rect unless
    /// that callback runs before Create returns.
    /// </summary>
    public static Rect CreateDialogFrame(UINode _Group, string _ID, Rect _Rect, UIStyle _Frame, UIStyle _Back, UIStyle _Rays, UIStyle _Tile)
    {
        Rect ret = new Rect();

        UIResizableNode.Create(_Group, "ResizableNode", _Rect, (UINode _Node) =>
        {
            UIImage.Create(_Node, "background", _Node.RectInLCS, _Back);

            if (_Tile != null && _Tile != UIStyle.none)
            {
                UIImage.Create(_Node, "tile", _Node.RectInLCS, _Tile);
            }

            if (_Rays != null && _Rays != UIStyle.none)
            {
                UIRays.Create(_Node, "rays", _Node.RectInLCS, false);
            }

            ret = UIFrame.Create(_Node, "frame", _Frame.AddPaddingToRect(_Node.RectInLCS), _Frame).Rect;
        });

        return ret;
    }

    /// <summary>
    /// With _Outer, the frame padding is first removed from _Rect. The button square spans from
    /// size+20 inside the top-right-cornered xMax/yMax to 20 outside it, so it is size+40 wide:
    /// non-HD 42 gives 82, with xMax 500 covering x 458..540.
    /// </summary>
    public static UIButton CreateDialogFrameButtonClose(UINode _Group, Rect _Rect, UIStyle _Frame, Action _CloseAction, bool _Outer = true)
    {
        Rect tmp = _Outer ? _Frame.RemovePaddingFromRect(_Rect) : _Rect;
        Vector2 size = AppConfig.IS_HD ? new Vector2(20, 20) : new Vector2(42, 42);
        Vector2 offset = new Vector2(20, 20);
        Rect rect = Rect.MinMaxRect(tmp.xMax - size.x - offset.x, tmp.yMax - size.y - offset.y, tmp.xMax + offset.x, tmp.yMax + offset.y);

        return UIButton.Create(_Group, "button_close", rect, string.Empty, UIRender.GetStyle("dialog_button_close"), _CloseAction, UIButtonHoverModificator.AppearingEffect);
    }

    /// <summary>
    /// Closable dialogs use the window styles, others the plain frame styles, each with an HD
    /// variant.
    /// </summary>
    public static UIStyle GetWindowFrameStyle(bool _CanClose)
    {
        return _CanClose ? UIRender.GetStyle(AppConfig.IS_HD ? "dialog_window_hd" : "dialog_window") : UIRender.GetStyle(AppConfig.IS_HD ? "dialog_frame_hd" : "dialog_frame");
    }

    public static void CreateDialogFrame(UINode _Group, string _ID, Rect _Rect, UIStyle _Style, bool _Dark)
    {
        CreateDialogFrame(_Group, _ID, _Rect, _Style, UIRender.GetStyle(_Dark ? "dialog_background_dark" : "dialog_background"), UIStyle.none, UIStyle.none);
    }

    public static void CreateDialogFrame(UINode _Group, string _ID, Rect _Rect)
    {
        CreateDialogFrame(_Group, _ID, _Rect, UIRender.GetStyle(AppConfig.IS_HD ? "dialog_frame_hd" : "dialog_frame"), false);
    }

    public static void CreateDialogWindow(UINode _Group, string _ID, Rect _Rect)
    {
        CreateDialogFrame(_Group, _ID, _Rect, UIRender.GetStyle(AppConfig.IS_HD ? "dialog_window_hd" : "dialog_window"), false);
    }

    /// <summary>
    /// Scans every UINode in the scene on each call and returns the first whose UniqueID matches
    /// the current hot control, or null.
    /// </summary>
    public static GameObject GetHotControlObject()
    {
        var objects = GameObject.FindObjectsOfType(typeof(UINode));

        foreach (UINode node in objects)
        {
            if (node.UniqueID == UIRender.HotControl)
            {
                return node.gameObject;
            }
        }

        return null;
    }

    /// <summary>
    /// Converts a point from the transform's local space to its parent's space; without a parent
    /// the result is in world space.
    /// </summary>
    public static Vector2 LCStoPCS(Transform _Transform, Vector2 _Point)
    {
        Vector3 pt = _Transform.TransformPoint(_Point);

        if (_Transform.parent != null)
        {
            pt = _Transform.parent.InverseTransformPoint(pt);
        }

        return new Vector2(pt.x, pt.y);
    }

    /// <summary>
    /// Inverse of LCStoPCS: parent space, or world space without a parent, back to local space.
    /// </summary>
    public static Vector2 PCStoLCS(Transform _Transform, Vector2 _Point)
    {
        Vector3 pt = _Point;

        if (_Transform.parent != null)
        {
            pt = _Transform.parent.TransformPoint(pt);
        }

        pt = _Transform.InverseTransformPoint(pt);

        return new Vector2(pt.x, pt.y);
    }


    /// <summary>
    /// Unknown chip types fall through to yellow; the pixel-perfect flag selects the "_fit" variant
    /// of each style.
    /// </summary>
    public static UIStyle GetChipStyle(ChipType _Chip, bool _PixelPerfectStyle)
    {
        string style;

        switch (_Chip)
        {
            case ChipType.Red: style = "menu_bets_info_chip_red"; break;
            case ChipType.Green: style = "menu_bets_info_chip_green"; break;
            case ChipType.Blue: style = "menu_bets_info_chip_blue"; break;
            default:
            case ChipType.Yellow: style = "menu_bets_info_chip_yellow"; break;
            case ChipType.Purple: style = "menu_bets_info_chip_purple"; break;
        }

        return UIRender.GetStyle(style + (_PixelPerfectStyle ? "_fit" : string.Empty));
    }

    /// <summary>
    /// Scales each offset side by _Scale / pixelSize before growing the rect; left 10, scale 1,
    /// pixel size 2 adds 5. RemoveOffsetPixelPerfect shrinks by the same amounts.
    /// </summary>
    public static Rect AddOffsetPixelPerfect(RectOffset _Offset, Rect _Rect, float _Scale)
    {
        float scale = _Scale / UICamera.pixelSize;
        float left = _Offset.left * scale;
        float right = _Offset.right * scale;
        float top = _Offset.top * scale;
        float bottom = _Offset.bottom * scale;

        return Rect.MinMaxRect(_Rect.xMin - left, _Rect.yMin - top, _Rect.xMax + right, _Rect.yMax + bottom);
    }

    public static Rect RemoveOffsetPixelPerfect(RectOffset _Offset, Rect _Rect, float _Scale)
    {
        float scale = _Scale / UICamera.pixelSize;
        float left = _Offset.left * scale;
        float right = _Offset.right * scale;
        float top = _Offset.top * scale;
        float bottom = _Offset.bottom * scale;

        return Rect.MinMaxRect(_Rect.xMin + left, _Rect.yMin + top, _Rect.xMax - right, _Rect.yMax - bottom);
    }

    public static void SetActiveColor(UINode _Node, bool _Active)
    {
        // Inactive nodes keep white tint at half alpha.
        _Node.Color = _Active ? Color.white : new Color(1, 1, 1, 0.5f);
    }

    #region Image chips

    /// <summary>
    /// Greedily takes the largest chip value not above the remainder and recurses on what is left:
    /// 1250 gives chip_1000 then chip_250. A name is added only while fewer than four of it are
    /// already in the list, earlier entries included, yet the amount is still subtracted, so
    /// 6000000 yields four chip_1000000 entries. A negative value adds nothing.
    /// </summary>
    public static void GetChipStyleFromValue(double _Value, List<string> _StyleNames)
    {
        if (_Value == 0) return;

        // The trailing 0 is always reached, so a value left between 0 and 1 adds chip_0 and ends
        // the recursion.
        int[] baseChipValues = new int[] { 1000000, 100000, 50000, 20000, 10000, 5000, 1000, 500, 250, 100, 50, 25, 20, 10, 5, 2, 1, 0 };

        foreach (int value in baseChipValues)
        {
            if (_Value - value >= 0)
            {
                if (_StyleNames.FindAll(s => s == "chip_" + value).Count <= 3) _StyleNames.Add("chip_" + value);
                if (value > 0) GetChipStyleFromValue(_Value - value, _StyleNames);
                break;
            }
        }
    }

    #endregion

    /// <summary>
    /// Flips y against the screen height to convert between GUI and screen coordinates.
    /// </summary>
    public static Vector2 GUIToScreenPoint(Vector2 _Point)
    {
        return new Vector2(_Point.x, UICamera.GetScreenHeight() - _Point.y);
    }
}
