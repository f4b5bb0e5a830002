using UnityEngine;

/// <summary>
/// The plain image material: one of the stock UI shaders over an atlas texture.
/// </summary>
public class UISimpleMaterial : UIMaterial
{
    private Texture m_Texture;

    public UISimpleMaterial(UIShaderType _ShaderType, Texture _Texture, UIAttribute[] _Attributes)
        : base(_Attributes)
    {
        ShaderType = _ShaderType;
        m_Texture = _Texture;
    }

    public UIShaderType ShaderType { get; private set; }

    public Texture Texture
    {
        get { return m_Texture; }
    }

    public override bool IsSame(UIMaterial _Other)
    {
        UISimpleMaterial other = _Other as UISimpleMaterial;
        return other != null && other.ShaderType == ShaderType && other.m_Texture == m_Texture && base.IsSame(_Other);
    }

    /// <summary>
    /// Opaque sprites use "UI/Opaque" unless blending is forced; everything else uses
    /// "UI/Blend". Under a clipping attribute without stencil support the texture-clip variant
    /// is taken.
    /// </summary>
    protected override Material CreateMaterial()
    {
        string name;
        if (ShaderType == UIShaderType.Opaque && !ForceBlendMode)
        {
            name = "UI/Opaque";
        }
        else if (ShaderType == UIShaderType.Font)
        {
            name = "UI/Font";
        }
        else
        {
            name = "UI/Blend";
        }

        if (GetAttribute(UIAttributeClipping.ID) != null && !GameSettings.IsSupportStencilBuffer)
        {
            UseTexClip = true;
            name += "_TexClip";
            Downgraded = true;
        }

        Material material = new Material(Shader.Find(name));
        material.mainTexture = m_Texture;
        return material;
    }
}
