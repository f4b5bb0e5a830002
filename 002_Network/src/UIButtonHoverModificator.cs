using UnityEngine;

/// <summary>
/// How a button shows that it is pressed or hovered. Each effect is one shared instance; a button
/// without one (null) shows no change.
/// </summary>
public class UIButtonHoverModificator
{
	/// <summary>
	/// Colour the darkened part is tinted with; alpha is left as it is.
	/// </summary>
	const float DARKENING = 0.75f;

	/// <summary>
	/// The whole button, with its text and content, is darkened.
	/// </summary>
	public static readonly UIButtonHoverModificator DarkeningEffect = new UIButtonHoverModificator(true, false, false, false, false);

	/// <summary>
	/// The background shows its hover image, darkened.
	/// </summary>
	public static readonly UIButtonHoverModificator DarkeningEffectForHoverImage = new UIButtonHoverModificator(false, true, true, false, false);

	/// <summary>
	/// The background shows its hover image and the text its hover colour.
	/// </summary>
	public static readonly UIButtonHoverModificator AppearingEffect = new UIButtonHoverModificator(false, false, true, true, false);

	/// <summary>
	/// Only the background, below the text, shows its hover image; the text stays as it is.
	/// </summary>
	public static readonly UIButtonHoverModificator BelowTextAppearingEffect = new UIButtonHoverModificator(false, false, true, false, false);

	/// <summary>
	/// The button's frame (see UIButton.CreateFrame) shows its hover image, a glow around it; a
	/// button without a frame shows the hover image of its background.
	/// </summary>
	public static readonly UIButtonHoverModificator GlowEffect = new UIButtonHoverModificator(false, false, false, false, true);

	private readonly bool m_DarkenButton;
	private readonly bool m_DarkenImage;
	private readonly bool m_HoverImage;
	private readonly bool m_HoverText;
	private readonly bool m_HoverFrame;

	private UIButtonHoverModificator(bool _DarkenButton, bool _DarkenImage, bool _HoverImage, bool _HoverText, bool _HoverFrame)
	{
		m_DarkenButton = _DarkenButton;
		m_DarkenImage = _DarkenImage;
		m_HoverImage = _HoverImage;
		m_HoverText = _HoverText;
		m_HoverFrame = _HoverFrame;
	}

	/// <summary>
	/// Shows (_Hovered) or takes back the effect on _Button; taking it back returns each part to
	/// the button's own state.
	/// </summary>
	public void Apply(UIButton _Button, bool _Hovered)
	{
		UIStyleStateType state = _Hovered ? UIStyleStateType.Hover : _Button.State;
		if (m_DarkenButton)
			_Button.Color = Tint(_Button.Color, _Hovered);
		if (_Button.Image.IsNotNULL())
		{
			if (m_HoverImage || (m_HoverFrame && _Button.Frame.IsNULL()))
				_Button.Image.State = state;
			if (m_DarkenImage)
				_Button.Image.Color = Tint(_Button.Image.Color, _Hovered);
		}
		if (m_HoverText && _Button.Label.IsNotNULL())
			_Button.Label.State = state;
		if (m_HoverFrame && _Button.Frame.IsNotNULL())
			_Button.Frame.State = _Hovered ? UIStyleStateType.Hover : UIStyleStateType.Normal;
	}

	private static Color Tint(Color _Color, bool _Hovered)
	{
		float value = _Hovered ? DARKENING : 1f;
		return new Color(value, value, value, _Color.a);
	}
}
