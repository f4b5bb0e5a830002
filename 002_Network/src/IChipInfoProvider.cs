/// <summary>
/// Maps chip colours to the nominals of the current table category (ChipMath, ChipStore).
/// </summary>
public interface IChipInfoProvider
{
	/// <summary>Nominal of a chip colour; 0 for a colour the category has no chip for.</summary>
	long GetChipCostByType(ChipType _Type);

	/// <summary>Colour of the chip with this nominal; ChipType.none when there is none.</summary>
	ChipType GetChipTypeByCost(long _Cost);

	/// <summary>The category's nominals, ascending.</summary>
	long[] ChipCategories();

	/// <summary>Length of the longest nominal label, for sizing chip labels.</summary>
	int GetMaxChipNominalTextLength();

	/// <summary>Height of one chip in a stack, in world units.</summary>
	float ChipWidth();
}
