/*
 * Draws an image whose material uses the UI/ProgressRGB shader with a gradient mask, so the
 * Progress setter drives a fill effect through the shader's _Progress value. When the sprite
 * changes, the atlas texture, its texel size and the sprite's UV rect are passed to the material.
 * On destroy, the texture slots are cleared before the base cleanup.
 */
using UnityEngine;

public class UISplashProgress : UIImage {

	#region Interface

	public static UISplashProgress Create(UINode _Group, string _ID, Rect _Rect, UIStyleStateType _StyleState, bool _IsFrame, UIStyle _Style) {
		UISplashProgress obj = UITools.CreateObject<UISplashProgress>(_Group, _ID);
		obj.Create(_Rect, _StyleState, _IsFrame, _Style, true);
		return obj;
	}

	public float Progress {
		set {
			// Setting Progress before a material exists has no effect.
			if(m_MaterialDescr != null) {
				m_MaterialDescr.Material.SetFloat("_Progress", value);
			}
		}
	}

	protected override void DoDestroy()
	{
		if (m_MaterialDescr != null)
		{
			m_MaterialDescr.Material.SetTexture("_MainTex", null);
			m_MaterialDescr.Material.SetTexture("_GradTex", null);
		}
		base.DoDestroy();
	}
	#endregion

	#region Internal

	protected override void OnSpriteUpdate(UIAtlasRect _Sprite) {
		base.OnSpriteUpdate(_Sprite);

		if(Sprite.Valid && m_MaterialDescr != null) {
			m_MaterialDescr.Material.SetTexture("_MainTex", Sprite.Atlas.Texture);

			// The gradient rect reuses the sprite's UV origin and height but doubles its width.
			Vector4 GRADrect = new Vector4(Sprite.UVs.x, Sprite.UVs.y, Sprite.UVs.width * 2.0f, Sprite.UVs.height);
			m_MaterialDescr.Material.SetVector("_MainTexSize", new Vector2(1f / Sprite.Atlas.Texture.width, 1f / Sprite.Atlas.Texture.height));
			m_MaterialDescr.Material.SetVector("_GradRect", GRADrect);
		}
	}

	protected override UIMaterial LoadMaterial() {
		return new UISpecialMaterial(_Material => {
			Material mat = new Material(LoadShader(_Material, _Material.ForceBlendMode));
			Texture grad_text = Resources.Load("Masks/pokerist_splash_progress_mask") as Texture;
			mat.SetTexture("_GradTex", grad_text);
			mat.SetFloat("_ProgressCoefficient", 15.0f);
			return mat;
		}, LoadShader, GetAttributes(), false);
	}

	/// <summary>
	/// Ignores its arguments and always returns the same shader.
	/// </summary>
	Shader LoadShader(UIMaterial _Material, bool _ForceBlendMode) {
		return Shader.Find("UI/ProgressRGB");
	}

	#endregion
}
