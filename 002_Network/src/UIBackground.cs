/*
 * Draws a tiled background whose material also samples a separately loaded spot texture through a
 * custom shader. The local Create assigns the spot texture before base image setup, and both the
 * material callback and the shader choice read it. The material gets the atlas texture and
 * bounding vector when it is built. The atlas texture is set again on each sprite update, and the
 * bounding again before each render.
 */
using UnityEngine;

public class UIBackground : UIImage
{
	Texture2D m_SpotTex;

	public static UIBackground Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Tile, string _SpotTex)
	{
		var image = UITools.CreateObject<UIBackground>(_Group, _ID);
		image.Create(_Rect, _Tile, _SpotTex);

		return image;
	}

	protected override void OnWillRenderObject()
	{
		base.OnWillRenderObject();

		if (m_MaterialDescr != null && m_MaterialDescr.Material != null)
		{
			SetupBounding(m_MaterialDescr.Material);
		}
	}

	void Create(Rect _Rect, UIStyle _Tile, string _SpotTex)
	{
		m_SpotTex = Resources.Load(_SpotTex) as Texture2D;
		if (m_SpotTex == null)
		{
			Print.LogError("Cant load spot texture: " + _SpotTex);
		}

		base.Create(_Rect, UIStyleStateType.Normal, false, _Tile, true);
	}

	protected override void OnSpriteUpdate(UIAtlasRect _Sprite)
	{
		base.OnSpriteUpdate(_Sprite);

		if (m_MaterialDescr != null && m_MaterialDescr.Material != null)
		{
			SetupMainTex(m_MaterialDescr.Material);
		}
	}

	protected override UIMaterial LoadMaterial()
	{
		return new UISpecialMaterial(_Material =>
		{
			var m = new Material(LoadShader(_Material, _Material.ForceBlendMode));
			m.SetTexture("_SpotTex", m_SpotTex);
			
			SetupMainTex(m);
			SetupBounding(m);

			return m;
		}, LoadShader, GetAttributes(), true);
	}

	Shader LoadShader(UIMaterial _Material, bool _ForceBlendMode)
	{
		if (m_SpotTex != null)
		{
			// A spot texture with alpha picks the BackSpot shader and one without picks BackTile;
			// forced blend mode appends _Blend and marks the material downgraded.
			var name = m_SpotTex.HasAlpha() ? "UI/BackSpot" : "UI/BackTile";
			if (_ForceBlendMode)
			{
				name += "_Blend";
				_Material.Downgraded = true;
			}

			return Shader.Find(name);
		}

		return null;
	}

	void SetupBounding(Material _Material)
	{
		_Material.SetVector("_Bounding", m_Bounding.ToVector4());
	}

	void SetupMainTex(Material _Material)
	{
		if (Sprite != null && Sprite.Valid)
		{
			_Material.SetTexture("_MainTex", Sprite.Atlas.Texture);
		}
	}
}
