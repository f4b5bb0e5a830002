using UnityEngine;

/// <summary>
/// A counter badge: a number in a circle, hidden while the value is zero or less. Values above
/// MAX_VALUE show as "99+".
/// </summary>
public class UILabelInCircle : UINode
{
    private const int MAX_VALUE = 99;

    private int m_Value = 0;
    private UILabel m_Label = null;

    public int Value
    {
        get { return m_Value; }
        set
        {
            if (m_Label.IsNULL())
                m_Label = UILabel.Create(this, "label", RectInLCS, string.Empty, UIRender.GetStyle("label_in_circle"));
            m_Value = value;
            m_Label.Text = value > MAX_VALUE ? MAX_VALUE + "+" : value.ToString();
            gameObject.SetActive(value > 0);
        }
    }
}
