using UnityEngine;

/// <summary>
/// A stack place that chips can be added to or taken from (seat trays, dealer trays).
/// </summary>
public interface IChipTray
{
	void AddChipInTheEnd(PlayerBase _Player, ChipType _ChipType, bool instant = true, bool decrease = false);

	void RemoveChip(PlayerBase _Player, ChipType _Type);

	/// <summary>World position the next chip lands on.</summary>
	Vector3 GetNextPos();
}
