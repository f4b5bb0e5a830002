/*
 * An abstract button that holds a list of state names and a current state index. Derived classes
 * draw the main button and the per-state buttons inside two child groups. Changing CurrentState
 * redraws the main button, then notifies the callback, then plays a sound.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class UISelectButton : UIButton
{
    /// <summary>
    /// Neither Create nor the setter checks this against the range of States.
    /// </summary>
    int m_CurrentState = 0;
    //----------------------------------------------------------------------------
    protected System.Action<int> StateChanged { get; set; }
    
    protected Dictionary<int, UIButton> StatesButtons { get; set; }
    protected List<string> States { get; set; }
    protected List<object> Tags { get; set; }
    //----------------------------------------------------------------------------
    protected UINode MainButtonNode { get; private set; }
    protected UINode StateButtonsNode { get; private set; }

    protected string Caption { get; private set; }
    //----------------------------------------------------------------------------
    public void Create(Rect _Rect, string _Caption, List<string> _States, int _CurrentState, UIStyle _Style, System.Action<int> _StateChanged, UIButtonHoverModificator _HoverModificator, List<object> _Tags = null)
    {
        States = _States;
        Caption = _Caption;
        m_CurrentState = _CurrentState;
        StateChanged = _StateChanged;
        Tags = _Tags;

        // Tags is padded with nulls up to the number of states, so for example 3 states with 1 tag
        // gives [tag, null, null]. States must be non-null whenever tags are given.
        if (Tags != null)
            while (Tags.Count < States.Count)
                Tags.Add(null);

        // ButtonAction is wired in as this button's own click handler.
        Create(_Rect, null, _Caption, null, UIStyleStateType.Normal, true, _Style, ButtonAction, KeyCode.None, _HoverModificator);
        // Both groups start at zero size, and derived classes lay out their contents.
        MainButtonNode = UINode.Create(this, "main_button_group", new Rect(0, 0, 0, 0), false);
        StateButtonsNode = UINode.Create(this, "state_buttons_group", new Rect(0, 0, 0, 0), false);

        CreateMainButton();
    }
    //----------------------------------------------------------------------------
    public int CurrentState
    {
        get
        {
            return m_CurrentState;
        }
        set
        {
            // Setting the same value does nothing, so no redraw, callback or sound happens.
            if (m_CurrentState != value)
            {
                m_CurrentState = value;
                CreateMainButton();
                if (StateChanged != null)
                    StateChanged(value);

                PlaySound();
            }
        }
    }

    public UIButton this[int _Index]
    {
        get
        {
            UIButton button;
            // StatesButtons is never assigned in this class, so a derived class must fill it
            // before the indexer is used. Unknown indices return null.
            if (StatesButtons.TryGetValue(_Index, out button))
                return button;

            return null;
        }
    }

    public object GetTag(int _Index)
    {
        // Out-of-range indices return null instead of throwing.
        if (Tags != null && _Index >= 0 && _Index < Tags.Count)
            return Tags[_Index];

        return null;
    }    
    //----------------------------------------------------------------------------
    protected abstract void ButtonAction();
    protected abstract void CreateMainButton();
    protected abstract void ShowSelectButtons();    
    //----------------------------------------------------------------------------
    protected virtual void UpdateSize(){}
}
