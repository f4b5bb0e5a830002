using System;
using UnityEngine;

/// <summary>
/// The language choice: the language the game's texts are shown in, and the translators' view
/// that shows every text's key instead. Choosing the other one restarts the game in it.
/// </summary>
public class UILanguageList : UINode
{
    private const float ROW_HEIGHT = 70f;

    public static string ID
    {
        get { return "UILanguageList"; }
    }

    public static UILanguageList Create(UINode _Group, string _ID, Rect _Rect, Action _Close)
    {
        UILanguageList list = UITools.CreateObject<UILanguageList>(_Group, _ID);
        list.Create(_Rect, _Close);
        return list;
    }

    public void Create(Rect _Rect, Action _Close)
    {
        base.Create(new Rect(_Rect.x, _Rect.y, _Rect.width, ROW_HEIGHT * 2f));
        bool keys = Language.ShowLanguageKeys;
        UIToggle.Create(this, "language_" + Language.Current, new Rect(0f, 0f, RectInLCS.width, ROW_HEIGHT), !keys, Language.Current, UIRender.GetStyle("language_toggle"),
            (bool _On) => Choose(false, _Close));
        UIToggle.Create(this, "language_keys", new Rect(0f, ROW_HEIGHT, RectInLCS.width, ROW_HEIGHT), keys, Language.Get("LANGUAGE_KEYS", true, "KEYS"), UIRender.GetStyle("language_toggle"),
            (bool _On) => Choose(true, _Close));
    }

    /// <summary>
    /// Closes the list; a change of the key view restarts the game so every text is built again.
    /// </summary>
    public static void Choose(bool _Keys, Action _Close)
    {
        bool changed = Language.ShowLanguageKeys != _Keys;
        if (_Close != null)
            _Close();
        if (!changed)
            return;
        Language.ShowLanguageKeys = _Keys;
        GameManager.instance.RestartApp();
    }
}
