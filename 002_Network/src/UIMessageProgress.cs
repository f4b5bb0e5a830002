/*
 * Draws an image through the "UI/Progress" shader so that a fill amount and a tint can be set as
 * material properties. LoadMaterial builds the material with the sprite's atlas texture, and
 * OnSpriteUpdate reassigns that texture when the sprite changes. The Progress and Color setters do
 * nothing until a material exists.
 */
using UnityEngine;

public class UIMessageProgress : UIImage
{
	public static UIMessageProgress Create(UINode _Group, string _ID, Rect _Rect, UIStyleStateType _StyleState, bool _IsFrame, UIStyle _Style)
	{
		UIMessageProgress message = UITools.CreateObject<UIMessageProgress>(_Group, _ID);
		message.Create(_Rect, _StyleState, _IsFrame, _Style, true);

		return message;
	}

	public float Progress
	{
		set
		{
			if(m_MaterialDescr != null)
			{
				// Clamped to 0..1 before it reaches the shader.
				m_MaterialDescr.Material.SetFloat("_Progress", Mathf.Clamp01(value));
			}
		}
	}

	public Color Color
	{
		set
		{
			if (m_MaterialDescr != null)
			{
				m_MaterialDescr.Material.SetColor("_Color", value);
			}
		}
	}

	protected override void OnSpriteUpdate(UIAtlasRect _Sprite)
	{
		base.OnSpriteUpdate(_Sprite);
		if (Sprite.Valid)
		{
			if (m_MaterialDescr != null) SetupMainTex(m_MaterialDescr.Material);
		}
	}

	protected override UIMaterial LoadMaterial()
	{

		return new UISpecialMaterial(
			(_Material) =>
			{
				Material material = new Material(LoadShader(_Material, _Material.ForceBlendMode));
				SetupMainTex(material);
				return material;
			},
			LoadShader,
			GetAttributes());
	}

	Shader LoadShader(UIMaterial _Material, bool _ForceBlendMode)
	{
		return Shader.Find("UI/Progress");
	}

	void SetupMainTex(Material _Material)
	{
		if (Sprite != null && Sprite.Valid)
		{
			_Material.SetTexture("_MainTex", Sprite.Atlas.Texture);
			// Also passes the texel size in the vector's first two components, e.g. 1/1024 for a
			// 1024-wide atlas.
			_Material.SetVector("_MainTexSize", new Vector4(1.0f / Sprite.Atlas.Texture.width, 1.0f / Sprite.Atlas.Texture.height, 0.0f, 0.0f));
		}
	}
}
