using UnityEngine;

/// <summary>
/// Scales a subtree about its root's origin (a centred root scales about its centre).
/// </summary>
[UIAttribute.Register]
public class UIAttributeScale : UIAttribute
{
    private float m_Value = 1f;

    public UIAttributeScale(UINode _Root) : base(_Root)
    {
    }

    public static int ID
    {
        get { return UIAttributePrebuild.GetID(typeof(UIAttributeScale)); }
    }

    public override int TypeID
    {
        get { return ID; }
    }

    public float Value
    {
        get { return m_Value; }
        set
        {
            m_Value = value;
            if (Root.IsNotNULL())
                Root.transform.localScale = new Vector3(value, value, Root.transform.localScale.z);
        }
    }

    public override void Apply(UIMaterial _Material)
    {
        _Material.Material.SetFloat("_Scale", m_Value);
    }
}
