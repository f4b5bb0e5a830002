using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The lobby's block of small buttons, two per row: sign in (guests only, always first),
/// invite friends, help and settings.
/// </summary>
public class UIMiniButtons : UINode
{
    private float m_Margin;
    private bool m_IsSigninFirst;

    /// <summary>
    /// Space between the buttons.
    /// </summary>
    public float Margin
    {
        get { return m_Margin; }
    }

    /// <summary>
    /// Whether the first button is the sign-in button (the lobby points its sign-in tooltip at
    /// it).
    /// </summary>
    public bool IsSigninFirst
    {
        get { return m_IsSigninFirst; }
    }

    /// <summary>
    /// Guests see the sign-in button, unless the AB test hides it until the player has logged
    /// in after reaching level 10.
    /// </summary>
    public static bool ShowSignin(Account _Account)
    {
        if (_Account.LoginType != AccountType.Guest)
            return false;
        return _Account.ABTest == null || !_Account.ABTest.HideSigninMinibutton || _Account.LoginCounterAfter10Lvl > 0;
    }

    public void Create(Rect _Rect, float _ButtonWidth, float _Margin)
    {
        base.Create(_Rect);
        m_Margin = _Margin;
        m_IsSigninFirst = ShowSignin(Account.instance);

        List<KeyValuePair<string, Action>> buttons = new List<KeyValuePair<string, Action>>();
        if (m_IsSigninFirst)
            buttons.Add(new KeyValuePair<string, Action>("signin", MenuUtils.TryExitFromGame));
        buttons.Add(new KeyValuePair<string, Action>("invite", () => MenuFriends.Instantiate(InviteManager.IsSupport ? UIFriends.PageType.Invite : UIFriends.PageType.Search)));
        buttons.Add(new KeyValuePair<string, Action>("help", MenuHelp.Instantiate));
        buttons.Add(new KeyValuePair<string, Action>("settings", () => MenuSettings.Instantiate()));

        int rows = (buttons.Count + 1) / 2;
        float height = (_Rect.height - _Margin * (rows - 1)) / rows;
        for (int i = 0; i < buttons.Count; ++i)
        {
            Rect rect = new Rect((i % 2) * (_ButtonWidth + _Margin), (i / 2) * (height + _Margin), _ButtonWidth, height);
            UIButton.Create(this, "button_" + buttons[i].Key, rect, Language.Get("MAIN_MINI_BUTTON_" + buttons[i].Key.ToUpperInvariant()),
                UIRender.GetStyle("main_mini_button_" + buttons[i].Key), buttons[i].Value, UIButtonHoverModificator.AppearingEffect);
        }
    }
}
