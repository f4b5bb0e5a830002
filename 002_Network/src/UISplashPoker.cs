/*
 * A poker splash screen. It shows a background scaled to cover the screen, a two-part logo
 * backdrop meeting at the centre, a progress bar, the logo and a row of suits below it. CreateView
 * builds the children before calling the base view. DoUpdate copies the loading fraction into the
 * progress bar each update, and DoDestroy drops the bar reference before the base teardown.
 */
using UnityEngine;

public class UISplashPoker : UISplash
{
	//----------------------------------------------------------------------------------
	private UISplashProgress m_ProgressBar;
	//----------------------------------------------------------------------------------

	protected override void CreateView()
	{
		UIStyle StyleBackground               =   Skin.GetStyle("pokerist_splash_background");
		UIStyle StyleLogo                     =   Skin.GetStyle("pokerist_splash_logo");
		UIStyle StyleLogoSuits                =   Skin.GetStyle("pokerist_splash_logo_suits");
		UIStyle StyleLogoBGLeft               =   Skin.GetStyle("pokerist_splash_logo_bg_left");
		UIStyle StyleLogoBGRight              =   Skin.GetStyle("pokerist_splash_logo_bg_right");

		UIStyle StyleProgress                 =   Skin.GetStyle("pokerist_splash_progress");
		
		
		// The same cover scaling as the other splash screens. Example: a 1024 by 768 rect and a
		// 1136 by 640 sprite give a factor of 1.2 and a width of 1363.2. That is already wider
		// than 1024, so nothing changes, and x becomes -169.6.
		float   Factor                        =   RectInLCS.height / StyleBackground.SpriteSize.height;
		float   BackgroundWidth               =   StyleBackground.SpriteSize.width * Factor;
		float   BackgroundHeight              =   RectInLCS.height;
		
		if (BackgroundWidth < RectInLCS.width) 
		{
			Factor                              =   RectInLCS.width / BackgroundWidth;
			BackgroundWidth                     =   RectInLCS.width;
			
			BackgroundHeight                    *=  Factor;
		}
		
		UIImage.Create(this, "background", new Rect((RectInLCS.width - BackgroundWidth) * 0.5f, (RectInLCS.height - BackgroundHeight) * 0.5f, BackgroundWidth, BackgroundHeight), StyleBackground);
		
		// The left half ends exactly at the horizontal centre and the right half starts there, so
		// the two halves meet on the centre line.
		UIImage.Create(this, "logo_bg_left",  new Rect(RectInLCS.width * 0.5f-StyleLogoBGLeft.SpriteSize.width, (RectInLCS.height - StyleLogoBGLeft.SpriteSize.height) * 0.5f, StyleLogoBGLeft.SpriteSize.width, StyleLogoBGLeft.SpriteSize.height), StyleLogoBGLeft);
		UIImage.Create(this, "logo_bg_right", new Rect(RectInLCS.width * 0.5f,                                   (RectInLCS.height - StyleLogoBGRight.SpriteSize.height) * 0.5f, StyleLogoBGRight.SpriteSize.width, StyleLogoBGRight.SpriteSize.height), StyleLogoBGRight);
		
		// The bar is twice the progress sprite's width and is centred on the screen.
		m_ProgressBar =   UISplashProgress.Create(this, "splash_poker_progress", new Rect((RectInLCS.width - StyleProgress.SpriteSize.width * 2) * 0.5f, (RectInLCS.height - StyleProgress.SpriteSize.height) * 0.5f, StyleProgress.SpriteSize.width * 2, StyleProgress.SpriteSize.height), UIStyleStateType.Normal, false, StyleProgress);
		// Starts empty; DoUpdate then follows m_Progress.
		m_ProgressBar.Progress  =   0;
		
		// The logo's y offset from centre depends on the build flags. IS_TANGO gives 0. Otherwise
		// IS_ODNOKLASSNIKI gives +35, because -35 is subtracted. Every other case gives -60.
		UIImage.Create(this, "logo",          new Rect((RectInLCS.width - StyleLogo.SpriteSize.width) * 0.5f,     (RectInLCS.height - StyleLogo.SpriteSize.height) * 0.5f - (AppConfig.IS_TANGO ? 0 : (AppConfig.IS_ODNOKLASSNIKI? -35 : 60) ), StyleLogo.SpriteSize.width, StyleLogo.SpriteSize.height), StyleLogo);
		// The suits row sits 260 px below the centre.
		UIImage.Create(this, "logo_suits",    new Rect((RectInLCS.width - StyleLogoSuits.SpriteSize.width) * 0.5f, (RectInLCS.height - StyleLogoSuits.SpriteSize.height) * 0.5f + 260, StyleLogoSuits.SpriteSize.width, StyleLogoSuits.SpriteSize.height), StyleLogoSuits);
		base.CreateView();
	}
	
	//-----------------------------------------------------------------------------------
	protected override string SkinPath
	{ 
		get
		{
			return "SplashPoker";
		}
	}

	//-----------------------------------------------------------------------------------
	protected override void DoUpdate()
	{
		base.DoUpdate();
		
		// The bar exists only after CreateView, so updates before that are skipped.
		if (m_ProgressBar.IsNotNULL())
			m_ProgressBar.Progress = m_Progress; 
		
	}
	
	//-----------------------------------------------------------------------------------
	protected override void DoDestroy()
	{		
		// The reference is cleared before the base teardown, so it is null from then on.
		m_ProgressBar   =   null;
		base.DoDestroy();
	}

}
