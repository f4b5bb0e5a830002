using System;
using UnityEngine;

/// <summary>
/// How a style looks in one state: the atlas image (by name, or requested from a remote
/// source), how it is scaled and mirrored, and the colour mask it is tinted with.
/// </summary>
[Serializable]
public class UIStyleState
{
	public string ImageName;
	public ImageRequest SpriteRequest;
	public UIScaleMode ScaleMode = UIScaleMode.StretchToFill;
	public UIReflectType ReflectType = UIReflectType.None;
	public Color ColorMask = Color.white;

	public UIStyleState()
	{
	}

	public UIStyleState(UIStyleState _Other)
	{
		ImageName = _Other.ImageName;
		SpriteRequest = _Other.SpriteRequest;
		ScaleMode = _Other.ScaleMode;
		ReflectType = _Other.ReflectType;
		ColorMask = _Other.ColorMask;
	}
}
