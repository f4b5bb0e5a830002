/*
 * A Halloween splash screen. It shows a background scaled to cover the screen, then bats, a title
 * drawn with a multiply shader, a logo, a greeting label and a thin progress bar. CreateView
 * builds all children and then calls the base view. The bar is shown by resizing a clipping node
 * to the loading fraction m_Progress, once at creation and again on every update. The nested
 * UIHalloweenTitle is an image whose material always uses the UI/Multiply shader and binds the
 * atlas texture once its sprite is valid.
 */
using UnityEngine;

public class UISplashHalloween : UISplash
{
	/// <summary>
	/// The full bar width in pixels, set in CreateView; the clip width is this times m_Progress.
	/// </summary>
	private float m_ProgressWidth;
	/// <summary>
	/// Null until CreateView runs, which is why SetProgressWidth checks it.
	/// </summary>
	private UINode m_ProgressClippingNode;

	protected override string SkinPath
	{ 
		get
		{
			return "SplashHalloween";
		}
	}

	protected override void CreateView()
	{
		UIStyle StyleBackground       = Skin.GetStyle("halloween_splash_background");
		UIStyle StyleLogo             = Skin.GetStyle("halloween_splash_logo");
		UIStyle StyleProgress         = Skin.GetStyle("halloween_splash_progress");
		UIStyle StyleProgressBG       = Skin.GetStyle("halloween_splash_progress_background");  
		UIStyle StyleLabel            = Skin.GetStyle("halloween_splash_label");
		UIStyle StyleTitle            = Skin.GetStyle("halloween_splash_title");  
		UIStyle StyleBats			  = Skin.GetStyle("halloween_splash_bats");  

		// Cover scaling fits the height first and widens if the result is too narrow. Example: a
		// 1280 by 720 rect and a 1024 by 768 sprite give a factor of 0.9375 and a width of 960.
		// That is less than 1280, so the factor becomes 1.333, the width 1280 and the height 960.
		float Factor						= RectInLCS.height / StyleBackground.SpriteSize.height; 
		float BackgroundWidth 				= StyleBackground.SpriteSize.width * Factor;
		float BackgroundHeight 				= RectInLCS.height;
		if(BackgroundWidth < RectInLCS.width)
		{
			Factor 							= RectInLCS.width / BackgroundWidth; 
			BackgroundWidth 				= RectInLCS.width;
			BackgroundHeight 				*= Factor;
		}
		
		// The scaled background is centred, so any overflow is cropped evenly; in the example
		// above y becomes -120.
		UIImage.Create(this, "background", new Rect((RectInLCS.width - BackgroundWidth) * 0.5f, (RectInLCS.height - BackgroundHeight) * 0.5f, BackgroundWidth, BackgroundHeight), StyleBackground);
		
		UIImage.Create(this, "bats", new Rect((RectInLCS.width - StyleBats.SpriteSize.width) * 0.5f - 91f, (RectInLCS.height - StyleBats.SpriteSize.height) * 0.5f - 110, StyleBats.SpriteSize.width, StyleBats.SpriteSize.height), StyleBats);
		
		Rect titleRect = new Rect((RectInLCS.width - StyleTitle.SpriteSize.width) * 0.5f, (RectInLCS.height - StyleTitle.SpriteSize.height) * 0.5f - 50, StyleTitle.SpriteSize.width, StyleTitle.SpriteSize.height);

		UIHalloweenTitle.Create(this, "title", titleRect, StyleTitle);
		UIHalloweenTitle.Create(this, "title", titleRect, StyleTitle);

		UIImage.Create(this, "logo", new Rect((RectInLCS.width - StyleLogo.SpriteSize.width) * 0.5f, (RectInLCS.height - StyleLogo.SpriteSize.height) * 0.5f + 160, StyleLogo.SpriteSize.width, StyleLogo.SpriteSize.height), StyleLogo);
		
		m_ProgressWidth = 550;
		// The bar is 3 px tall and sits 270 px below the rect's vertical centre.
		Rect ProgressRect               = new Rect((RectInLCS.width - m_ProgressWidth) * 0.5f, RectInLCS.center.y + 270, m_ProgressWidth, 3);

		// The label is 30 px tall and ends 16 px above the bar.
		Rect label_rect                 = new Rect(ProgressRect.x, ProgressRect.y - 16 - 30, ProgressRect.width, 30);
		UIText.Create(this, "label", label_rect, "HAPPY HALLOWEEN!", StyleLabel);
		
		UIImage.Create(this, "splash_progress_background", ProgressRect, StyleProgressBG);
		// The full-width bar image sits inside this clipping node, so narrowing the node reveals
		// only the loaded part of it.
		m_ProgressClippingNode          = UINode.Create(this, "progress_clip", ProgressRect);
		m_ProgressClippingNode.EnableAttribute(UIAttributeClipping.ID);
		
		UIImage.Create(m_ProgressClippingNode, "splash_progress", new Rect(0, 0, ProgressRect.width, ProgressRect.height), StyleProgress);
		
		base.CreateView();
		// Sets the bar to the current progress right after creation, before the first update.
		SetProgressWidth();
	}
	
	//-----------------------------------------------------------------------------------
	protected override void DoUpdate()
	{
		base.DoUpdate();
		
		SetProgressWidth();
	}

	//-----------------------------------------------------------------------------------
	private void SetProgressWidth()
	{
		if (m_ProgressClippingNode.IsNotNULL())
		{
			Rect _Rect              	= m_ProgressClippingNode.Rect;
			
			// Example: with m_Progress at 0.4 the width is 550 × 0.4 = 220. The floor of 10 keeps
			// a sliver visible at zero progress.
			_Rect.width             	= Mathf.Max(10, m_ProgressWidth * m_Progress);
			
			m_ProgressClippingNode.Rect = _Rect;
		}
	}
	
	//-------------------------------------------------------------------------------
	private class UIHalloweenTitle: UIImage
	{
		public static UIHalloweenTitle Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Style)
		{
			UIHalloweenTitle Out	= UITools.CreateObject<UIHalloweenTitle>(_Group, _ID);
			Out.Create(_Rect, UIStyleStateType.Normal, false, _Style);
			return Out;
		}

		/// <summary>
		/// The material may have been built before the sprite was valid, so the atlas texture is
		/// bound again whenever the sprite updates.
		/// </summary>
		protected override void OnSpriteUpdate (UIAtlasRect _Sprite)
		{
			base.OnSpriteUpdate (_Sprite);
			if (m_MaterialDescr != null && m_MaterialDescr.Material != null) 
			{
				SetupMainTex(m_MaterialDescr.Material);
			}
		}

		protected override UIMaterial LoadMaterial ()
		{
			return new UISpecialMaterial(
				(UIMaterial _Material)=>{
					// The material creator builds a new material from the multiply shader and
					// binds the texture if the sprite is already valid.
					Material mtr = new Material(LoadShader(_Material, _Material.ForceBlendMode));
					SetupMainTex(mtr);
					return mtr;
				},
				LoadShader,
				GetAttributes());
		}

		private Shader LoadShader(UIMaterial _Material, bool _ForceBlendMode)
		{
			// The forced-blend flag is ignored; this image always uses UI/Multiply.
			return Shader.Find("UI/Multiply");
		}

		private void SetupMainTex(Material _Material)
		{
			// Until the sprite is valid the material is left without a texture.
			if(Sprite != null && Sprite.Valid)
			{
				_Material.SetTexture("_MainTex", Sprite.Atlas.Texture);
			}
		}
	}

}
