using UnityEngine;

/// <summary>
/// A place chips fly out of towards a bet.
/// </summary>
public interface IChipFrom
{
	Vector3 GetInputPos(PlayerBase _Player, ChipType _ChipType = ChipType.Unknown);

	Quaternion GetInputRot();
}
