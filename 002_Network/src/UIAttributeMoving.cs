using UnityEngine;

/// <summary>
/// Marks a subtree whose root moves as a whole; materials get the root's world position each
/// render so shaders can follow it.
/// </summary>
[UIAttribute.Register]
public class UIAttributeMoving : UIAttribute
{
    public UIAttributeMoving(UINode _Root) : base(_Root)
    {
    }

    public static int ID
    {
        get { return UIAttributePrebuild.GetID(typeof(UIAttributeMoving)); }
    }

    public override int TypeID
    {
        get { return ID; }
    }

    public override void Apply(UIMaterial _Material)
    {
        if (Root.IsNotNULL())
            _Material.Material.SetVector("_RootPosition", Root.transform.position);
    }
}
