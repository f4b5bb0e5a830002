/// <summary>
/// Chip colours, cheapest first; the table maps each colour to a nominal of its category
/// (IChipInfoProvider). Unknown (also named none) is no chip. ChipStore cycles through the six
/// values with % 6.
/// </summary>
public enum ChipType
{
	Unknown = 0,
	none = Unknown,
	Red,
	Green,
	Blue,
	Yellow,
	Purple
}
