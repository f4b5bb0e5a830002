/*
 * A text field whose height follows its content. It keeps a maximum area, and after creation,
 * after each commit and after each MaxArea change it fits a style to the current text. It then
 * resizes its local rect between one line and the area height minus vertical padding. HeightUdated
 * listeners are called after each refit.
 */
using System;
using UnityEngine;

public class UIMultilineTextField : UITextField
{
    Rect m_MaxArea;
    UIStyle m_Style;

    public static UIMultilineTextField Instantiate(UINode _Group, string _ID, Rect _Rect, string _Text, string _Placeholder, 
        UIStyle _Style, int _MaxLength, bool _Commit, UIKeyboardType _KeyboardType, bool _CutInitialString = true)
    {
        UIMultilineTextField node = UITools.CreateObject<UIMultilineTextField>(_Group, _ID);
        node.Create(_Rect, _Text, _Placeholder, _Style, _MaxLength, _Commit, _KeyboardType, _CutInitialString);
        return node;
    }

    public event Action HeightUdated;

    public Rect MaxArea {
        get { return m_MaxArea; }
        set
        {
            m_MaxArea = value;
            if (this.IsNotNULL())
                UpdateHeight();
        }
    }

    public override void Create(Rect _Rect, string _Text, string _Placeholder, UIStyle _Style, int _MaxLength, bool _Commit, UIKeyboardType _KeyboardType, bool _CutInitialString)
    {
        m_Style = _Style;
        // The maximum area starts at the initial size with a zero origin. The style handed to the
        // base is fitted to the placeholder when the text is empty and passes false, so the rect
        // is left to the base Create.
        m_MaxArea = new Rect(0, 0, _Rect.width, _Rect.height);
        base.Create(_Rect, _Text, _Placeholder, FitRectAndBuildStyle(_Text != string.Empty ? _Text : _Placeholder, false), _MaxLength, _Commit, _KeyboardType, _CutInitialString);
        UpdateHeight();
    }

    protected override void CommitChanges(bool _KeepEditing)
    {
        base.CommitChanges(_KeepEditing);
        UpdateHeight();
    }

    void UpdateHeight()
    {
        // The style fits the text shown: the placeholder while the text is empty.
        var style = FitRectAndBuildStyle(Text);
        // The rect is always sized from the real text, even when it is empty, and only the style
        // comes from the placeholder; an empty field therefore takes one line however long the
        // placeholder is.
        TextStyle = Text != string.Empty ? style : FitRectAndBuildStyle(Placeholder, false);
        if (HeightUdated != null)
            HeightUdated();
    }

    UIStyle FitRectAndBuildStyle(string _Text, bool _SetRect = true)
    {
        var width = m_MaxArea.width;
        var height = m_MaxArea.height;

        var padding = m_Style == null ? 0f : m_Style.Padding.vertical;
        var res_height = height - padding;
        var style = m_Style.GetFitStyle(_Text, width, res_height);

        if (_SetRect)
        {
            // min_size is the height of one "X" line and res_height is the area height minus
            // vertical padding. Example: area 100 high with padding 10, text measuring 130 clamps
            // to 90 and the rect gets 100; text shorter than a line is raised to one line plus 10.
            var min_size = style.CalcSize("X", width).y;
            var text_size = style.CalcSize(_Text, width - style.Padding.horizontal).y;
            var res_text_height = Mathf.Clamp(text_size, min_size, res_height);
            var full_height = res_text_height + padding;

            RectInLCS = new Rect(m_MaxArea.xMin, m_MaxArea.yMin, (m_MaxArea.width), full_height);
        }
        return style;
    }
}
