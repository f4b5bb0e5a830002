using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A set of named styles, kept as an asset under Resources/Skins. UIRender loads every skin there
/// at start; screens with their own look load theirs by path (Skins/Login, Skins/Lottery).
/// </summary>
public class UISkin : ScriptableObject
{
	public List<UIStyle> Styles = new List<UIStyle>();

	/// <summary>
	/// The style of that name in this skin; null, with an error logged, when there is none.
	/// </summary>
	public UIStyle GetStyle(string _Name)
	{
		foreach (UIStyle style in Styles)
		{
			if (style != null && style.Name == _Name)
				return style;
		}
		Print.LogError(string.Format("Cannot find style \"{0}\" in skin \"{1}\"", _Name, name));
		return null;
	}
}
