using UnityEngine;

/// <summary>
/// Chip sounds the chip animations ask the blackjack table for ("DJ" of the table).
/// </summary>
public interface IBjDj
{
	void ChipsRestakeSound(GameObject _Source);

	void PutOneChipInTray(GameObject _Source);

	void ChipsInHandSound(GameObject _Source);
}
