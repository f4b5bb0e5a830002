using System;
using UnityEngine;

/// <summary>
/// A material built by its node: the creator makes the Unity material, and the shader loader
/// picks the shader, with or without forced blending. A unique descriptor is never shared with
/// another node, because its material carries that node's own textures or values.
/// </summary>
public class UISpecialMaterial : UIMaterial
{
    private Func<UIMaterial, Material> m_Creator;
    private Func<UIMaterial, bool, Shader> m_ShaderLoader;
    private bool m_Unique;

    public UISpecialMaterial(Func<UIMaterial, Material> _Creator, Func<UIMaterial, bool, Shader> _ShaderLoader, UIAttribute[] _Attributes, bool _Unique = false)
        : base(_Attributes)
    {
        m_Creator = _Creator;
        m_ShaderLoader = _ShaderLoader;
        m_Unique = _Unique;
    }

    /// <summary>
    /// The shader for the current attribute set, or null without a loader.
    /// </summary>
    public Shader LoadShader()
    {
        return m_ShaderLoader != null ? m_ShaderLoader(this, ForceBlendMode) : null;
    }

    public override bool IsSame(UIMaterial _Other)
    {
        if (m_Unique)
            return ReferenceEquals(this, _Other);
        UISpecialMaterial other = _Other as UISpecialMaterial;
        return other != null && !other.m_Unique && other.m_Creator == m_Creator && other.m_ShaderLoader == m_ShaderLoader && base.IsSame(_Other);
    }

    /// <summary>
    /// The creator's material gets the loader's shader when the attribute set needs another one
    /// than it was made with (for example a forced blend).
    /// </summary>
    protected override Material CreateMaterial()
    {
        Material material = m_Creator(this);
        if (material != null && m_ShaderLoader != null && ForceBlendMode)
        {
            Shader shader = LoadShader();
            if (shader != null)
                material.shader = shader;
        }
        return material;
    }
}
