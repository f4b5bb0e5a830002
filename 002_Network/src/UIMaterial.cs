using System;
using UnityEngine;

/// <summary>
/// Describes the render material of a node: the Unity material, built on first use, plus the
/// node attributes (colour, clipping, scale, moving) applied to it before each render. UIRender
/// shares equal descriptors between nodes and counts their References.
/// </summary>
public abstract class UIMaterial
{
    private Material m_Material = null;
    private UIAttribute[] m_Attributes;

    /// <summary>
    /// A new descriptor counts its first holder; UIRender.AllocMaterial stores it as it is.
    /// </summary>
    public int References = 1;

    /// <summary>
    /// Set by shader loaders that picked a texture-clipping shader instead of the stencil one.
    /// </summary>
    public bool UseTexClip { get; set; }

    /// <summary>
    /// Set by shader loaders that fell back to a blend variant of their shader.
    /// </summary>
    public bool Downgraded { get; set; }

    public UIMaterial(UIAttribute[] _Attributes)
    {
        // The array is copied: the node keeps changing its own array as attributes come and go,
        // while this descriptor stays bound to the set it was built for.
        m_Attributes = _Attributes != null ? (UIAttribute[])_Attributes.Clone() : new UIAttribute[0];
    }

    /// <summary>
    /// The Unity material, created on first access. Attributes prepare it once when it is made.
    /// </summary>
    public Material Material
    {
        get
        {
            if (m_Material == null)
            {
                m_Material = CreateMaterial();
                foreach (var attribute in m_Attributes)
                {
                    if (attribute != null)
                        attribute.Prepare(this);
                }
            }
            return m_Material;
        }
    }

    /// <summary>
    /// An opaque shader cannot fade, so any colour attribute in the set forces a blend shader.
    /// </summary>
    public bool ForceBlendMode
    {
        get { return GetAttribute(UIAttributeColor.ID) != null; }
    }

    public UIAttribute[] Attributes
    {
        get { return m_Attributes; }
    }

    public UIAttribute GetAttribute(int _TypeID)
    {
        return _TypeID < m_Attributes.Length ? m_Attributes[_TypeID] : null;
    }

    /// <summary>
    /// Pushes the current attribute values into the material; called before each render.
    /// </summary>
    public void Apply()
    {
        if (Material == null)
            return;
        foreach (var attribute in m_Attributes)
        {
            if (attribute != null)
                attribute.Apply(this);
        }
    }

    /// <summary>
    /// Two descriptors are the same when they are of the same kind, hold the same attribute
    /// instances and the kind's own fields match.
    /// </summary>
    public virtual bool IsSame(UIMaterial _Other)
    {
        if (_Other == null || _Other.GetType() != GetType() || _Other.m_Attributes.Length != m_Attributes.Length)
            return false;
        for (int index = 0; index < m_Attributes.Length; ++index)
        {
            if (m_Attributes[index] != _Other.m_Attributes[index])
                return false;
        }
        return true;
    }

    /// <summary>
    /// Makes the Unity material for this descriptor.
    /// </summary>
    protected abstract Material CreateMaterial();
}
