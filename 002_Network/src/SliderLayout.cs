/// <summary>
/// The axis a UISlider's thumb moves along.
/// </summary>
public enum SliderLayout
{
	Horizontal,
	Vertical
}
