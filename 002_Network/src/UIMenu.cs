/*
 * Base for menus whose buttons are described by ButtonConfig entries. UpdateMenuButtons pairs
 * m_Buttons with m_ButtonConfigs by index and sets each button's state from its config's Enabled
 * check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIMenu : UINode
{
    protected List<UIButton> m_Buttons;
    protected List<ButtonConfig> m_ButtonConfigs;

    #region Constructors

    public UIMenu()
    {
    }

    #endregion

    #region Methods

    protected void Create( Rect _Rect, List<ButtonConfig> _ButtonConfigs )
    {
        Create( _Rect );
      
        m_ButtonConfigs = _ButtonConfigs;
    }

    protected void UpdateMenuButtons()
    {
        if (m_Buttons != null)
        {
            // Iterates the configs and skips indices beyond the button list or buttons that are
            // null. Buttons beyond the config count are left untouched.
            for (int i = 0; i < m_ButtonConfigs.Count; i++)
            {
                if (m_Buttons.Count > i && m_Buttons[i].IsNotNULL())
                {
                    m_Buttons[i].SetState(m_ButtonConfigs[i].Enabled());
                }
            }
        }
    }

    #endregion

    #region Classes

    public class ButtonConfig
    {
        #region Readonly & Static Fields

        public readonly string Text;
        public Action Action;
        public readonly Func<bool> Enabled;
        public readonly Func<bool> Toggled;
        public readonly string ToggledText;
        public readonly bool FlickerToggle;

        #endregion

        #region Constructors

        public ButtonConfig(string _Text, Action _Action, Func<bool> _Enabled = null, Func<bool> _Toggled = null, string _ToggledText = "", bool _FlickerToggle = false)
        {
            Text = _Text;
            Action = _Action;
            // A missing Enabled check defaults to always true, so UpdateMenuButtons can call it
            // without a null test.
            Enabled = _Enabled ?? delegate { return true; };
            Toggled = _Toggled;
            ToggledText = _ToggledText;
            FlickerToggle = _FlickerToggle;
        }

        #endregion
    }

    #endregion
}
