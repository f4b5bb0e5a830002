using UnityEngine;

/// <summary>
/// Clips a subtree to the root's rect. Materials get the rect in world space and, when they clip
/// by texture instead of stencil, the clip texture.
/// </summary>
[UIAttribute.Register]
public class UIAttributeClipping : UIAttribute
{
    public UIAttributeClipping(UINode _Root) : base(_Root)
    {
    }

    public static int ID
    {
        get { return UIAttributePrebuild.GetID(typeof(UIAttributeClipping)); }
    }

    public override int TypeID
    {
        get { return ID; }
    }

    public override void Prepare(UIMaterial _Material)
    {
        if (_Material.UseTexClip)
            _Material.Material.SetTexture("_ClipTex", UIRender.TexClip);
    }

    public override void Apply(UIMaterial _Material)
    {
        if (Root.IsNULL())
            return;
        Rect rect = Root.RectInWCS;
        _Material.Material.SetVector("_ClipRect", new Vector4(rect.xMin, rect.yMin, rect.xMax, rect.yMax));
    }
}
