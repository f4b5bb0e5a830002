using UnityEngine;

/// <summary>
/// The button of a multiview screen that leaves the screen for the grid of all views, or for
/// the view that asks for attention. With _HighlightOnWarning it lights up while another view
/// asks for attention; with _AlwaysToGrid it goes straight to the grid, warnings or not.
/// </summary>
public class UIMultiviewButton : UIButton
{
    private bool m_HighlightOnWarning;
    private bool m_AlwaysToGrid;

    public static UIMultiviewButton Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Style, UIButtonHoverModificator _HoverModificator, bool _HighlightOnWarning, bool _AlwaysToGrid)
    {
        UIMultiviewButton button = UITools.CreateObject<UIMultiviewButton>(_Group, _ID);
        button.Create(_Rect, _Style, _HoverModificator, _HighlightOnWarning, _AlwaysToGrid);
        return button;
    }

    public void Create(Rect _Rect, UIStyle _Style, UIButtonHoverModificator _HoverModificator, bool _HighlightOnWarning, bool _AlwaysToGrid)
    {
        Create(_Rect, null, string.Empty, null, UIStyleStateType.Normal, true, _Style, OnClick, KeyCode.None, _HoverModificator);
        m_HighlightOnWarning = _HighlightOnWarning;
        m_AlwaysToGrid = _AlwaysToGrid;
        if (m_HighlightOnWarning && MultiviewManager.instance.IsNotNULL())
            MultiviewManager.instance.OnMultiviewWarning += OnWarning;
    }

    protected override void DoDestroy()
    {
        if (m_HighlightOnWarning && MultiviewManager.instance.IsNotNULL())
            MultiviewManager.instance.OnMultiviewWarning -= OnWarning;
        base.DoDestroy();
    }

    private void OnClick()
    {
        State = UIStyleStateType.Normal;
        if (m_AlwaysToGrid)
            MultiviewManager.instance.SwitchToView(MultiviewSlot.All);
        else
            MultiviewManager.instance.SwitchToWarningOrAllView();
    }

    private void OnWarning(MultiviewSlot _Slot)
    {
        State = UIStyleStateType.Active;
    }
}
