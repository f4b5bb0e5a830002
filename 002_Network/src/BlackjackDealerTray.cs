using UnityEngine;

/// <summary>
/// One of the dealer's chip trays: holds chips of a single nominal (Cost). Chip flights into the
/// tray first reserve a place (IncrementPredictedHeight, ReservePlace4Chips) so several flights
/// land one after another; a full tray is emptied (SetFree) so that same-nominal chips go on.
/// </summary>
public class BlackjackDealerTray : ChipTrayBlackjack
{
	public const int CAPACITY = 20;

	private int m_PredictedHeight;
	private int m_Reserved;

	/// <summary>Nominal of the chips this tray holds.</summary>
	public double Cost { get; private set; }

	/// <summary>
	/// Sets the tray up for _StartValue chips and fills it half way.
	/// </summary>
	public void Initialize(Blackjack _Blackjack, ChipStoreBlackjack _ChipStore, double _StartValue)
	{
		Init(_ChipStore, _Blackjack, null, 0);
		Cost = _StartValue;
		Clear();
		ChipType type = _Blackjack.GetChipTypeByCost((long)_StartValue);
		if (type != ChipType.none)
		{
			for (int i = 0; i < CAPACITY / 2; i++)
				AddChipInTheEnd(null, type, false, true);
		}
		m_PredictedHeight = m_Chips.Count;
		m_Reserved = 0;
	}

	public bool IsFull()
	{
		return m_Chips.Count >= CAPACITY;
	}

	/// <summary>Full once the chips flying in and the reserved places are counted.</summary>
	public bool IsPredictedFull()
	{
		return m_PredictedHeight + m_Reserved >= CAPACITY;
	}

	public void IncrementPredictedHeight()
	{
		m_PredictedHeight++;
	}

	/// <summary>Where the next chip flying in lands.</summary>
	public Vector3 GetPredictedNextPos()
	{
		return SlotPosition(m_PredictedHeight);
	}

	/// <summary>The tray will be emptied: flights may count on its room again.</summary>
	public void SetPredictedFree()
	{
		m_PredictedHeight = 0;
	}

	/// <summary>Empties the tray with a fade.</summary>
	public void SetFree()
	{
		FadeOut();
		m_PredictedHeight = 0;
	}

	/// <summary>
	/// Keeps room for _Chips chips about to come, and never less than _Min.
	/// </summary>
	public void ReservePlace4Chips(int _Chips, int _Min)
	{
		m_Reserved = Mathf.Max(_Chips, _Min);
	}
}
