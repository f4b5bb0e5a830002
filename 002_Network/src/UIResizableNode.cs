/*
 * A node that rebuilds its children through a caller-supplied callback after each resize and on
 * each screen update.
 */
using UnityEngine;
using System;

public class UIResizableNode: UINode
{
    Action<UINode> m_Recreate;

    public static UIResizableNode Create(UINode _Group, string _ID, Rect _Rect, Action<UINode> _Recreate)
    {
        UIResizableNode node = UITools.CreateObject<UIResizableNode>(_Group, _ID);
        node.Create(_Rect, _Recreate);
        return node;
    }
   
    void Create(Rect _Rect, Action<UINode> _Recreate)
    {
        m_Recreate = _Recreate;
        base.Create(_Rect);
        // This static event subscription is removed again in DoDestroy. Without that, the event
        // would keep calling a destroyed node.
        UIRender.OnUpdateScreen += UpdateScreen;
    }

    protected override void UpdateSizes(Rect _Prev, Rect _New)
    {
        // Children are cleared before the base resize, so the callback afterwards builds a fresh
        // set at the new size.
        if (m_Recreate != null)
            RemoveAllNodes();

        base.UpdateSizes(_Prev, _New);

        if (m_Recreate != null)
            m_Recreate(this);
    }
    protected override void DoDestroy()
    {
        base.DoDestroy();
        UIRender.OnUpdateScreen -= UpdateScreen;
    }
    void UpdateScreen()
    {
        if (m_Recreate != null)
            RemoveAllNodes();

        if (m_Recreate != null)
            m_Recreate(this);
    }
}
