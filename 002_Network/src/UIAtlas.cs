/*
 * Wraps an atlas texture and converts rects between normalized 0..1 coordinates and pixels; on a
 * 2048-wide texture, x = 0.25 maps to 512 and back.
 */
using UnityEngine;

public class UIAtlas
{
	private Texture m_Texture;

	public Texture Texture
	{
		get
		{
			return m_Texture;
		}
		set
		{
			m_Texture = value;
		}
	}

	public float width => m_Texture.width;

	public float height => m_Texture.height;

	public Rect ToPixelRect(Rect _Rect)
	{
		return new Rect(_Rect.x * width, _Rect.y * height, _Rect.width * width, _Rect.height * height);
	}

	public Rect FromPixelRect(Rect _Rect)
	{
		return new Rect(_Rect.x / width, _Rect.y / height, _Rect.width / width, _Rect.height / height);
	}
}
