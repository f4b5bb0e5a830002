using System;
using UnityEngine;

/// <summary>
/// The lock of the multiview grid, a button where the four cells meet. While locked, the grid
/// stays on screen: a tap on a cell only flashes it. OnLockedChanged tells the new state.
/// </summary>
public class UIMultiScreenLockButton : UINode
{
    private const float BUTTON_SIZE = 80f;

    public event Action<bool> OnLockedChanged;

    private UIToggle m_Toggle;

    public static UIMultiScreenLockButton Create(UINode _Group, string _ID, Rect _Rect)
    {
        UIMultiScreenLockButton button = UITools.CreateObject<UIMultiScreenLockButton>(_Group, _ID);
        button.Create(_Rect);
        return button;
    }

    /// <summary>
    /// _Rect is the grid's area; the button sits at its centre and starts hidden and unlocked.
    /// </summary>
    public override void Create(Rect _Rect)
    {
        base.Create(_Rect);
        m_Toggle = UIToggle.Create(this, "lock", new Rect(_Rect.width * 0.5f - BUTTON_SIZE * 0.5f, _Rect.height * 0.5f - BUTTON_SIZE * 0.5f, BUTTON_SIZE, BUTTON_SIZE),
            false, string.Empty, UIRender.GetStyle("multiview_lock_button"), OnToggle);
        Visible = false;
    }

    public bool ScreenLocked
    {
        get { return m_Toggle.Toggled; }
        set
        {
            if (m_Toggle.Toggled == value)
                return;
            m_Toggle.Toggled = value;
            OnToggle(value);
        }
    }

    public bool Visible
    {
        get { return m_Toggle.gameObject.activeSelf; }
        set { m_Toggle.gameObject.SetActive(value); }
    }

    private void OnToggle(bool _Locked)
    {
        if (OnLockedChanged != null)
            OnLockedChanged(_Locked);
    }
}
