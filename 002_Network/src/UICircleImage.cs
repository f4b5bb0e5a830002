/*
 * Draws an image with circle shaders, and can add an outline colour and clipping. LoadMaterial
 * supplies a material factory: it picks a shader according to whether an enabled clipping root
 * exists, then binds the sprite's atlas texture and the outline colour. Before each render, the
 * node's centre and size are pushed to the material so the shader can shape the circle. Changing
 * OutlineColor updates an existing material at once; a material created later picks the colour up
 * in SetupMainTex.
 */
using System;
using UnityEngine;

public class UICircleImage : UIImage
{
    public UICircleImage()
    {
    }

    public static UICircleImage Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Style, Boolean _AlwaysOnScreen = true)
    {
        UICircleImage image = UITools.CreateObject<UICircleImage>(_Group, _ID);
        image.Create(_Rect, _Style, _AlwaysOnScreen);
        return image;
    }

    public Color OutlineColor
    {
        get
        {
            return m_OutlineColor;
        }

        set
        {
            this.m_OutlineColor = value;
            this.SetOutlineColor();
        }
    }

    protected override void OnWillRenderObject()
    {
        base.OnWillRenderObject();

        if (this.IsNotNULL() && this.m_MaterialDescr != null && this.m_MaterialDescr.Material != null)
        {
            // The rectangle's centre and its width and height are packed into one vector, which is
            // refreshed on every render so a moved or resized node stays correct.
            this.m_MaterialDescr.Material.SetVector("_MeshCenter", new Vector4(this.RectInLCS.center.x, this.RectInLCS.center.y, this.RectInLCS.width, this.RectInLCS.height));
            Single size = Mathf.Max(this.RectInLCS.width, this.RectInLCS.height);
            // The larger side, floored at 1, so the shader never receives a zero size.
            this.m_MaterialDescr.Material.SetFloat("_ScreenSize", Mathf.Max(1f, size));
        }
    }

    private void Create(Rect _Rect, UIStyle _Style, Boolean _AlwaysOnScreen)
    {
        base.Create(_Rect, UIStyleStateType.Normal, false, _Style, _AlwaysOnScreen);
    }

    protected override UIMaterial LoadMaterial()
    {
        return new UISpecialMaterial(delegate(UIMaterial _Material) {
            Material material = new Material(this.LoadShader(_Material, _Material.ForceBlendMode));
            this.SetupMainTex(material);
            return material;
        }, new Func<UIMaterial, Boolean, Shader>(this.LoadShader), this.GetAttributes(), true);
    }

    private Shader LoadShader(UIMaterial _Material, Boolean _ForceBlendMode)
    {
        UIAttribute clipping = this.GetAttributes()[UIAttributeClipping.ID];
        if (clipping != null && clipping.Root.IsNotNULL() && clipping.Root.IsEnabledAttribute(UIAttributeClipping.ID))
        {
            // The texture-clip variant is used when the stencil buffer is unsupported or a blend
            // mode is forced. Otherwise stencil clipping is used through UI/CircleClip.
            _Material.UseTexClip = !GameSettings.IsSupportStencilBuffer || _ForceBlendMode;
            if (_Material.UseTexClip)
            {
                return Shader.Find("UI/CircleClip_NoStencil");
            }
            return Shader.Find("UI/CircleClip");
        }
        return Shader.Find("UI/Circle");
    }

    private void SetupMainTex(Material _Material)
    {
        // The outline colour is applied here only when a valid sprite exists; otherwise the
        // material keeps its defaults until OutlineColor is set again.
        if (this.Sprite != null && this.Sprite.Valid)
        {
            _Material.SetTexture("_MainTex", this.Sprite.Atlas.Texture);
            _Material.SetColor("_OutlineColor", this.OutlineColor);
        }
    }

    private void SetOutlineColor()
    {
        if (this.m_MaterialDescr != null && this.m_MaterialDescr.Material != null)
        {
            this.m_MaterialDescr.Material.SetColor("_OutlineColor", this.m_OutlineColor);
        }
    }

    private Color m_OutlineColor;
}
