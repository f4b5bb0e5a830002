using UnityEngine;

/// <summary>
/// Tints a whole subtree: every material under the root is multiplied by Value when rendered.
/// Dialogs fade in and out through its Alpha.
/// </summary>
[UIAttribute.Register]
public class UIAttributeColor : UIAttribute
{
    private Color m_Value = Color.white;

    public UIAttributeColor(UINode _Root) : base(_Root)
    {
    }

    public static int ID
    {
        get { return UIAttributePrebuild.GetID(typeof(UIAttributeColor)); }
    }

    public override int TypeID
    {
        get { return ID; }
    }

    public Color Value
    {
        get { return m_Value; }
        set { m_Value = value; }
    }

    public float Alpha
    {
        get { return m_Value.a; }
        set { m_Value.a = value; }
    }

    public override void Apply(UIMaterial _Material)
    {
        _Material.Material.color = m_Value;
    }
}
