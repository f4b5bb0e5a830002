/*
 * Converts font metrics in design units into sizes for a given font size: a floored line height,
 * and a vertical shift built from ascender, cap height, descender and line gap.
 */
using UnityEngine;

public class FontMetrics : MonoBehaviour
{
	public Font TargetFont;

	public float TargetFontSize;

	public float UPM;

	public float Ascender;

	public float Descender;

	public float LineGap;

	public float CapHeight;

	public float GetLineHeight(float _FontSize)
	{
		return Mathf.Floor((Ascender + Descender + LineGap) * _FontSize / UPM);
	}

	public float GetLineShift(float _FontSize)
	{
		return (Ascender + (Descender - (Ascender - CapHeight) + LineGap) * 0.5f) * (_FontSize / UPM);
	}
}
