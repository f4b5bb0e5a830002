using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A named look from a skin: the images of its states, the font and layout of its text, and the
/// padding and borders around both. Styles are shared, so a caller that changes one first copies
/// it with new UIStyle(_Source); the copy owns its states.
/// </summary>
[Serializable]
public class UIStyle
{
	/// <summary>
	/// How text breaks into lines: not at all (only at line feeds), between words, or between any
	/// two characters.
	/// </summary>
	public enum WrapStyles
	{
		None,
		Word,
		Char
	}

	/// <summary>
	/// Advance of one narrow character as a share of the font size; wide characters (CJK and
	/// emoji) take a whole em. The stand-in fonts carry no glyph tables, so text is measured by
	/// these widths.
	/// </summary>
	const float NARROW_ADVANCE = 0.5f;
	const float WIDE_ADVANCE = 1f;

	private static readonly UIStyle m_None = new UIStyle() { Name = "none" };

	public string Name;
	public Font Font;
	public int FontSize = 16;
	public Color FontColor = Color.white;
	public TextAnchor Alignment = TextAnchor.MiddleCenter;
	public Vector2 ContentOffset = Vector2.zero;
	public RectOffset Padding = new RectOffset(0, 0, 0, 0);
	public RectOffset Border = new RectOffset(0, 0, 0, 0);
	public bool PixelPerfect;
	/// <summary>
	/// A text drawn with this style shrinks its font until it fits its rect.
	/// </summary>
	public bool FitText;
	public WrapStyles WrapStyle = WrapStyles.Word;
	public UIStyleState StateNormal = new UIStyleState();
	public UIStyleState StateHover = new UIStyleState();
	public UIStyleState StateActive = new UIStyleState();

	/// <summary>
	/// The empty style: no image and default text settings. Compared by reference.
	/// </summary>
	public static UIStyle none
	{
		get { return m_None; }
	}

	public UIStyle()
	{
	}

	/// <summary>
	/// A copy whose states and offsets may be changed without touching _Source.
	/// </summary>
	public UIStyle(UIStyle _Source)
	{
		Name = _Source.Name;
		Font = _Source.Font;
		FontSize = _Source.FontSize;
		FontColor = _Source.FontColor;
		Alignment = _Source.Alignment;
		ContentOffset = _Source.ContentOffset;
		Padding = new RectOffset(_Source.Padding.left, _Source.Padding.right, _Source.Padding.top, _Source.Padding.bottom);
		Border = new RectOffset(_Source.Border.left, _Source.Border.right, _Source.Border.top, _Source.Border.bottom);
		PixelPerfect = _Source.PixelPerfect;
		FitText = _Source.FitText;
		WrapStyle = _Source.WrapStyle;
		StateNormal = new UIStyleState(_Source.StateNormal ?? new UIStyleState());
		StateHover = new UIStyleState(_Source.StateHover ?? new UIStyleState());
		StateActive = new UIStyleState(_Source.StateActive ?? new UIStyleState());
	}

	/// <summary>
	/// Size of the normal state's image.
	/// </summary>
	public UISize SpriteSize
	{
		get { return GetSpriteSize(UIStyleStateType.Normal); }
	}

	/// <summary>
	/// Hover has its own state; Active, Focused and Select (a toggle that is on) share the active
	/// one.
	/// </summary>
	public UIStyleState GetStyleState(UIStyleStateType _State)
	{
		switch (_State)
		{
			case UIStyleStateType.Hover: return StateHover;
			case UIStyleStateType.Active:
			case UIStyleStateType.Focused:
			case UIStyleStateType.Select: return StateActive;
		}
		return StateNormal;
	}

	public UIReflectType GetReflectType(UIStyleStateType _State)
	{
		return GetStyleState(_State).ReflectType;
	}

	public UIScaleMode GetScaleMode(UIStyleStateType _State)
	{
		return GetStyleState(_State).ScaleMode;
	}

	public Color GetColorMask(UIStyleStateType _State)
	{
		return GetStyleState(_State).ColorMask;
	}

	/// <summary>
	/// Pixel size of the state's image, asked from the atlas at once; zero when the state has no
	/// image.
	/// </summary>
	public UISize GetSpriteSize(UIStyleStateType _State)
	{
		UIStyleState state = GetStyleState(_State);
		UISize size = UISize.Zero;
		if (string.IsNullOrEmpty(state.ImageName) && state.SpriteRequest == null)
			return size;

		Action<UIAtlasRect> callback = (UIAtlasRect _Sprite) =>
		{
			if (_Sprite != null)
				size = _Sprite.PixelSize;
		};
		AtlasManager.instance.Register(state.ImageName, state.ScaleMode, state.SpriteRequest, callback, true);
		AtlasManager.instance.Unregister(callback);
		return size;
	}

	/// <summary>
	/// _Rect grown by the padding on each side.
	/// </summary>
	public Rect AddPaddingToRect(Rect _Rect)
	{
		return new Rect(_Rect.x - Padding.left, _Rect.y - Padding.top, _Rect.width + Padding.horizontal, _Rect.height + Padding.vertical);
	}

	/// <summary>
	/// The padding is the same in every state, so _State does not change the result.
	/// </summary>
	public Rect AddPaddingToRect(Rect _Rect, UIStyleStateType _State)
	{
		return AddPaddingToRect(_Rect);
	}

	public Rect RemovePaddingFromRect(Rect _Rect)
	{
		return Padding.Remove(_Rect);
	}

	/// <summary>
	/// Width of the widest line of _Text, with no wrapping and no padding.
	/// </summary>
	public float CalcWidth(string _Text)
	{
		return CalcSize(_Text, 0f).x;
	}

	/// <summary>
	/// Size of _Text laid out in _Width (0 means no limit, so lines break only at line feeds).
	/// With _WithPadding the padding is taken from the width first and added to the result.
	/// </summary>
	public Vector2 CalcSize(string _Text, float _Width, bool _WithPadding = false)
	{
		float width = _Width;
		if (_WithPadding && width > 0f)
			width = Mathf.Max(width - Padding.horizontal, 0f);

		UIString[] lines = SplitText(new UIString(_Text ?? string.Empty), width);
		float textWidth = 0f;
		foreach (UIString line in lines)
		{
			textWidth = Mathf.Max(textWidth, CalcLineWidth(line));
		}
		Vector2 size = new Vector2(textWidth, lines.Length * GetLineHeight());
		if (_WithPadding)
		{
			size.x += Padding.horizontal;
			size.y += Padding.vertical;
		}
		return size;
	}

	public float CalcHeight(string _Text, float _Width, bool _WithPadding = false)
	{
		return CalcSize(_Text, _Width, _WithPadding).y;
	}

	/// <summary>
	/// _Size rounded up to whole screen pixels.
	/// </summary>
	public Vector2 CalcScreenSize(Vector2 _Size)
	{
		float pixels = UICamera.pixelSize;
		return new Vector2(Mathf.Ceil(_Size.x * pixels) / pixels, Mathf.Ceil(_Size.y * pixels) / pixels);
	}

	public Vector2 CalcScreenSize(string _Text, float _Width, bool _WithPadding = false)
	{
		return CalcScreenSize(CalcSize(_Text, _Width, _WithPadding));
	}

	public float CalcScreenHeight(string _Text, float _Width, bool _WithPadding = false)
	{
		return CalcScreenSize(_Text, _Width, _WithPadding).y;
	}

	public float CalcScreenWidth(string _Text)
	{
		return CalcScreenSize(_Text, 0f).x;
	}

	/// <summary>
	/// A copy whose font size is the largest, no larger than this one's, at which _Text with
	/// padding fits in _Width by _Height; the smallest size is 1.
	/// </summary>
	public UIStyle GetFitStyle(string _Text, float _Width, float _Height)
	{
		UIStyle style = new UIStyle(this);
		while (style.FontSize > 1)
		{
			Vector2 size = style.CalcSize(_Text, _Width, true);
			if (size.x <= _Width && size.y <= _Height)
				break;
			--style.FontSize;
		}
		return style;
	}

	/// <summary>
	/// Breaks _Text into lines: always at line feeds, and where a line would pass _Width as the
	/// wrap style says (between words, or anywhere for Char). A word longer than the width is
	/// broken between characters. _Width 0 means no limit.
	/// </summary>
	public UIString[] SplitText(UIString _Text, float _Width)
	{
		List<UIString> lines = new List<UIString>();
		UIString line = UIString.CreateWithCapacity(_Text.Length);
		int lastSpace = -1;
		float lineWidth = 0f;
		foreach (CharHunk hunk in _Text)
		{
			if (hunk.Hunk == "\n")
			{
				lines.Add(line);
				line = UIString.CreateWithCapacity(_Text.Length);
				lastSpace = -1;
				lineWidth = 0f;
				continue;
			}

			float advance = GetAdvance(hunk);
			if (WrapStyle != WrapStyles.None && _Width > 0f && line.Length > 0 && lineWidth + advance > _Width && hunk.Hunk != " ")
			{
				if (WrapStyle == WrapStyles.Word && lastSpace >= 0)
				{
					// The space that ends the line is dropped; the rest of the word moves down.
					lines.Add(line.Substring(0, lastSpace));
					line = line.Substring(lastSpace + 1, line.Length - lastSpace - 1);
				}
				else
				{
					lines.Add(line);
					line = UIString.CreateWithCapacity(_Text.Length);
				}
				lastSpace = -1;
				lineWidth = CalcLineWidth(line);
			}

			if (hunk.Hunk == " ")
				lastSpace = line.Length;
			line.Append(hunk);
			lineWidth += advance;
		}
		lines.Add(line);
		return lines.ToArray();
	}

	/// <summary>
	/// Height of one line of text.
	/// </summary>
	public float GetLineHeight()
	{
		return FontSize;
	}

	/// <summary>
	/// Horizontal advance of one character.
	/// </summary>
	public float GetAdvance(CharHunk _Hunk)
	{
		int code = _Hunk.ToInt32();
		bool wide = _Hunk.IsEmoji || (code >= 0x1100 && code <= 0x115F) || (code >= 0x2E80 && code <= 0xA4CF)
			|| (code >= 0xAC00 && code <= 0xD7A3) || (code >= 0xF900 && code <= 0xFAFF) || (code >= 0xFF00 && code <= 0xFF60);
		return FontSize * (wide ? WIDE_ADVANCE : NARROW_ADVANCE);
	}

	public float CalcLineWidth(UIString _Line)
	{
		float width = 0f;
		foreach (CharHunk hunk in _Line)
		{
			width += GetAdvance(hunk);
		}
		return width;
	}
}
