/*
 * Draws a tutorial balloon with tip text, Back and Next buttons, a pulsing glow behind Next and an
 * optional pointer arrow. Instantiate creates the node and calls Create, which places the balloon
 * against its parent and then builds the three-part background and the children. Every child
 * rectangle comes from layout properties derived from the balloon's own RectInLCS, so Create and
 * UpdateSizes share one set of formulas. Update animates the glow only while it is active. Both
 * Next setters switch the glow together with the button.
 */
using UnityEngine;

/// <summary>
/// Note, that if _NoButtonsStyle is "true", the GUIPokerTutorialBalloon doesn't provide any standard arrow
/// </summary>
public class GUIPokerTutorialBalloon : UINode
{
		private const float BALLOON_WIDTH = 385.0f;
		private const float BALLOON_HEIGHT = 275.0f;
		private const float NAV_BUTTON_WIDTH = 110.0f;
		private const float NAV_BUTTON_HEIGHT = 35.0f;
		private const float NAV_BUTTON_OFFSET = 16.0f;
		private const float ARROW_OFFSET = -30.0f;

		private const float BALLOON_WIDTH_HD = 385.0f;
		private const float BALLOON_HEIGHT_HD = 275.0f;
		private const float NAV_BUTTON_WIDTH_HD = 110.0f;
		private const float NAV_BUTTON_HEIGHT_HD = 35.0f;
		private const float ARROW_OFFSET_HD = 20.0f;

		/// <summary>
		/// Glow cycles per second; one full fade in and out takes 1 / NEXT_BUTTON_GLOW_SPEED
		/// seconds, which is 1 second at 1.0.
		/// </summary>
		private const float NEXT_BUTTON_GLOW_SPEED = 1.0f;
		
		private UIButton m_ButtonNext;
		private UIButton m_ButtonBack;
		
		private UIText m_BalloonText;
		
		private UIImage m_BackgroundLeft;
		
		private UIImage m_BackgroundCenter;
		
		private UIImage m_BackgroundRight;
		
		private UIImage m_Arrow;
		
		private UIImage m_ButtonGlow;
		
		/// <summary>
		/// Set in Create; true places the arrow on the right edge, false places it at the bottom.
		/// </summary>
		private bool m_RightArrow;

		private float m_ButtonGlowPhase;
		
		/// <summary>
		/// Creates the game object under _Parent and lays it out in one step; the handlers run when
		/// Back or Next is pressed.
		/// </summary>
		public static GUIPokerTutorialBalloon Instantiate (UINode _Parent, System.Action _BackButtonHandler, System.Action _NextButtonHandler, bool _NoButtonsStyle, bool _RightArrow)
		{
				GUIPokerTutorialBalloon _Panel = UITools.CreateObject<GUIPokerTutorialBalloon> (_Parent, "GUIPokerTutorialBalloon");
				_Panel.Create(_Parent, _BackButtonHandler, _NextButtonHandler, _NoButtonsStyle, _RightArrow);
				return _Panel;
		}
		
		#region Getters
		
		private float BalloonWidth {
			get {
				return AppConfig.IS_HD ? BALLOON_WIDTH_HD : BALLOON_WIDTH;
			}	
		}
		
		private float BalloonHeight {
			get {
				return AppConfig.IS_HD ? BALLOON_HEIGHT_HD : BALLOON_HEIGHT;
			}	
		}

		private float ArrowOffset {
				get {
					return AppConfig.IS_HD ? ARROW_OFFSET_HD : ARROW_OFFSET;
				}	
		}
		
		private float NavButtonWidth {
			get {
				return AppConfig.IS_HD ? NAV_BUTTON_WIDTH_HD : NAV_BUTTON_WIDTH;
			}	
		}
		
		private float NavButtonHeight {
			get {
				return AppConfig.IS_HD ? NAV_BUTTON_HEIGHT_HD : NAV_BUTTON_HEIGHT;
			}	
		}

		private UIStyle ArrowStyle {
			get {
					return UIRender.GetStyle("tutorial_balloon_arrow");
			}	
		}

		/// <summary>
		/// The x position is the centre plus a quarter of the width left after two button columns
		/// of 150 each, e.g. for 385 x 275: 192.5 + (385 - 300) * 0.25 = 213.75, with y = 258.
		/// </summary>
		private Rect ArrowRectBottom {
				get {
						Rect _Rect = new Rect (RectInLCS.width / 2 + (RectInLCS.width - (NavButtonWidth + NAV_BUTTON_OFFSET + 24) * 2) * 0.25f, RectInLCS.height - 17, ArrowStyle.SpriteSize.width, ArrowStyle.SpriteSize.height);
						return _Rect;
				}
		}

		/// <summary>
		/// Right arrow sits 12 in from the right edge at half height, e.g. (373, 137.5) for a 385 x
		/// 275 balloon.
		/// </summary>
		private Rect ArrowRectRight {
				get {
						float _Offset = -12;

						Rect _Rect = new Rect (RectInLCS.width + _Offset, 0.5f * RectInLCS.height, ArrowStyle.SpriteSize.width, ArrowStyle.SpriteSize.height);
						return _Rect;
				}
		}

		private Rect TextRect {
			get {
					
					// Text sits 25 in and 20 down; for 385 x 275 it is 340 wide and 195 high,
					// leaving the bottom 60 for the buttons.
					Rect _Rect = new Rect (25, ARROW_OFFSET_HD, RectInLCS.width - 45, RectInLCS.height - 80);

					return _Rect;
			}	
		}
		
		private Rect BackButtonRect {
			get {
							// Back and Next share y = height - NavButtonHeight - 18 (222 for 275
							// and 35) and width RightBackgroundRect.width - 27 (99 for a 126-wide
							// column).
							Rect _Rect = new Rect (22, RectInLCS.height - NavButtonHeight - 18, RightBackgroundRect.width - 22 - 5, NavButtonHeight);

					return _Rect;
			}	
		}
		
		private Rect NextButtonRect {
			get {
				
				Rect _Rect = new Rect (RightBackgroundRect.x + 5, RectInLCS.height - NavButtonHeight - 18, RightBackgroundRect.width - 22 - 5, NavButtonHeight);

					return _Rect;
			}
			}

		private Rect LeftBackgroundRect {
				get {
						Rect _Rect = new Rect(RectInLCS.x, RectInLCS.y, NAV_BUTTON_OFFSET + NavButtonWidth, RectInLCS.height);
						return _Rect;
				}	
		}
		
		private Rect CenterBackgroundRect {
				get {
						// Side columns are NAV_BUTTON_OFFSET + NavButtonWidth wide (126), and the
						// centre strip fills the rest, 385 - 2 * 126 = 133 at the default width.
						Rect _Rect = new Rect(RectInLCS.x + NAV_BUTTON_OFFSET + NavButtonWidth, RectInLCS.y, RectInLCS.width - 2 * (NAV_BUTTON_OFFSET + NavButtonWidth), RectInLCS.height);
						return _Rect;
				}	
		}

		private Rect ButtonGlowRect {
				get {
						// Glow starts 6 left of and 4 above the Next rectangle and is 14 wider and
						// 3 taller, e.g. 99 x 35 becomes 113 x 38.
						return new Rect(NextButtonRect.x - 6, NextButtonRect.y - 4, NextButtonRect.width + 14, NextButtonRect.height + 3);
				}	
		}

		private Rect RightBackgroundRect {
				get {
						Rect _Rect = new Rect(RectInLCS.xMax - NAV_BUTTON_OFFSET - NavButtonWidth, RectInLCS.y, NAV_BUTTON_OFFSET + NavButtonWidth, RectInLCS.height);
						return _Rect;
				}	
		}

		private Rect ArrowRect {
				get {
						return m_RightArrow ? ArrowRectRight : ArrowRectBottom;
				} 
		}
		
		public UIButton NextButton{
			get {
				return m_ButtonNext;
			}
		}
		
		#endregion
		
		#region Setup
		
		public void Create (UINode _Parent, System.Action _BackButtonHandler, System.Action _NextButtonHandler, bool _NoButtonsStyle, bool _RightArrow)
		{
				// No-buttons style swaps only the side background pieces; the centre piece and the
				// glow style are the same in both styles.
				UIStyle _BackgroundStyleLeft = _NoButtonsStyle ? UIRender.GetStyle("tutorial_multiview_balloon_left") : UIRender.GetStyle("tutorial_balloon_left");
				UIStyle _BackgroundStyleCenter = UIRender.GetStyle("tutorial_balloon_center");
				UIStyle _BackgroundStyleRight = _NoButtonsStyle ? UIRender.GetStyle("tutorial_multiview_balloon_right") : UIRender.GetStyle("tutorial_balloon_right");
				UIStyle _ButtonGlowStyle = UIRender.GetStyle("tutorial_dialog_button_glow");

				Rect _Rect;

				// HD puts the balloon 10 in from the parent's left and 350 + BalloonHeight above
				// its bottom; otherwise it hugs the right edge, e.g. x = 1024 - 385 + 5 = 644, 50
				// down.
				if (AppConfig.IS_HD) {
						_Rect = new Rect (_Parent.RectInLCS.x + 10, _Parent.RectInLCS.height - 350 - BalloonHeight, BalloonWidth, BalloonHeight);
				} else {
						_Rect = new Rect (_Parent.RectInLCS.width - BalloonWidth + 5, 50, BalloonWidth, BalloonHeight);
				}

				// Runs before any child is made because each layout property reads RectInLCS.
				base.Create (_Rect);

				m_BackgroundLeft = UIImage.Create (this, "TutorialBalloonLeft", LeftBackgroundRect, _BackgroundStyleLeft);
				m_BackgroundCenter = UIImage.Create (this, "TutorialBalloonCenter", CenterBackgroundRect, _BackgroundStyleCenter);
				m_BackgroundRight = UIImage.Create (this, "TutorialBalloonRight", RightBackgroundRect, _BackgroundStyleRight);
				m_ButtonGlow = UIImage.Create (this, "ButtonGlow", ButtonGlowRect, _ButtonGlowStyle);
	
				// Set before the arrow is built, since ArrowRect reads it.
				m_RightArrow = _RightArrow;

				if (!_NoButtonsStyle) {
						m_Arrow = UIImage.Create (this, "TutorialBalloonArrow", ArrowRect, ArrowStyle);
				}
				
				m_ButtonBack = UIButton.Create (this, "ButtonBack", BackButtonRect, Language.Get ("POKER_TUTORIAL_BUTTON_BACK"), 
				                             UIRender.GetStyle ("tutorial_balloon_nav_button"), _BackButtonHandler, 
			            					UIButtonHoverModificator.GlowEffect);
				
				m_ButtonNext = UIButton.Create (this, "ButtonNext", NextButtonRect, Language.Get ("POKER_TUTORIAL_BUTTON_NEXT"), 
				                             UIRender.GetStyle ("tutorial_balloon_nav_button"), _NextButtonHandler, 
			            					UIButtonHoverModificator.GlowEffect);
				
				m_BalloonText = UIText.Create (this, "TipText", TextRect, string.Empty, UIRender.GetStyle ("tutorial_balloon_text"));
		}

		public void SetBackButtonVisibility (bool _Visible)
		{
				if (m_ButtonBack.IsNotNULL ()) {
						m_ButtonBack.gameObject.SetActive (_Visible);		
				}
		}

		public void SetNextButtonVisibility (bool _Visible)
		{
				if (m_ButtonNext.IsNotNULL ()) {
						m_ButtonNext.gameObject.SetActive (_Visible);		
				}

				if (m_ButtonGlow.IsNotNULL ()) {
						m_ButtonGlow.gameObject.SetActive (_Visible);
				}
		}

		public void SetBackButtonState (bool _Enable)
		{
				if (m_ButtonBack.IsNotNULL ()) {
						m_ButtonBack.SetState(_Enable);
				}
		}
		
		public void SetNextButtonState (bool _Enable)
		{
				if (m_ButtonNext.IsNotNULL ()) {
						m_ButtonNext.SetState(_Enable);
				}

				if (m_ButtonGlow.IsNotNULL ()) {
						m_ButtonGlow.gameObject.SetActive (_Enable);
				}
		}
		
		public void SetTipText (string _NewText)
		{
				m_BalloonText.Text = _NewText;
		}
		
		public void SetNextButtonCustomText (string _Text)
		{
				if (m_ButtonNext.IsNotNULL ()) {
						m_ButtonNext.Text = _Text;
				}
		}

		#endregion

		#region Updates
		
		private void Update ()
		{
				// Animates only while the glow is active, so a hidden glow keeps its phase until
				// it is shown again.
				if (m_ButtonGlow.IsNotNULL () && m_ButtonGlow.gameObject.activeSelf) {
						m_ButtonGlowPhase += Time.deltaTime * NEXT_BUTTON_GLOW_SPEED;
						m_ButtonGlowPhase = Mathf.Repeat(m_ButtonGlowPhase, 1.0f);
						
						float logicalPhase;
						// Folds the phase into a triangle wave, alpha = 2 * min(phase, 1 - phase):
						// phase 0.25 gives 0.5, phase 0.5 gives full opacity, and phase 0.75 gives
						// 0.5 again.
						if (m_ButtonGlowPhase <= 0.5f) {
								logicalPhase = m_ButtonGlowPhase;		
						} else {
								logicalPhase = 1.0f - m_ButtonGlowPhase;		
						}
						m_ButtonGlow.SetAlpha(Mathf.Clamp01(2.0f * logicalPhase));
				}
		}

		#endregion
		
		#region Overridings
		
		/// <summary>
		/// Re-applies every child rectangle after a resize; null checks cover children that were
		/// not built, such as the arrow in no-buttons style.
		/// </summary>
		protected override void UpdateSizes (Rect _Prev, Rect _New)
		{
				base.UpdateSizes (_Prev, _New);
				
				if (m_BackgroundLeft.IsNotNULL ()) {
						m_BackgroundLeft.Rect = LeftBackgroundRect;		
				}

				if (m_BackgroundCenter.IsNotNULL ()) {
						m_BackgroundCenter.Rect = CenterBackgroundRect;		
				}
				
				if (m_BackgroundRight.IsNotNULL ()) {
						m_BackgroundRight.Rect = RightBackgroundRect;		
				}
				
				if (m_Arrow.IsNotNULL ()) {
						m_Arrow.Rect = ArrowRect;		
				}
				
				if (m_ButtonBack.IsNotNULL ()) {
						m_ButtonBack.Rect = BackButtonRect;		
				}
				
				if (m_ButtonNext.IsNotNULL ()) {
						m_ButtonNext.Rect = NextButtonRect;		
				}
				
				if (m_BalloonText.IsNotNULL ()) {
						m_BalloonText.Rect = TextRect;		
				}
				
				if (m_ButtonGlow.IsNotNULL ()) {
					m_ButtonGlow.Rect = ButtonGlowRect;
				}
		}
		
		#endregion
}
