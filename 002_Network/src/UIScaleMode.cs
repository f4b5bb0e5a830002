/// <summary>
/// Ways to fit an image into a UI area: stretch, fit, pixel-perfect, repeated or mirrored tiling,
/// or fill.
/// </summary>
public enum UIScaleMode
{
	StretchToFill,
	ScaleToFit,
	PixelPerfect,
	RepeatedTile,
	MirroredTile,
	ScaleToFill
}
