/*
 * Splits an amount into a list of chip types using the values from the chip provider, capped at
 * _MaxChipsNum chips.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Greedy splitting: repeatedly takes the largest chip value not exceeding the remaining amount.
/// </summary>
public class SimpleChipMath : ChipMath
{
    protected override List<ChipType> ChangeChipsInternal(IChipInfoProvider _IChipInfo,
                                                          long _Amount, bool _MinimumStack, int _MaxChipsNum)
    {
        long[] chipCategories = _IChipInfo.ChipCategories();
        if (chipCategories.Length == 0)
            return new List<ChipType>();

        // The values are copied and sorted ascending only if they are not already in order, so the
        // provider's array is left unchanged.
        long[] sortedCoinValues = new long[chipCategories.Length];
        bool assending = true;
        for (int i = 0; i < chipCategories.Length; i++)
        {
            sortedCoinValues[i] = chipCategories[i];
            if (assending && i > 0 && sortedCoinValues[i] < sortedCoinValues[i - 1])
                assending = false;
        }
        if (!assending)
            System.Array.Sort(sortedCoinValues);

        long restSum = 0;
        int j = 0;
        int index = sortedCoinValues.Length - 1;
        // The capacity hint is capped at 20, although the loop below is limited by _MaxChipsNum
        // alone.
        int size = Mathf.Min(_MaxChipsNum, 20);
        List<long> selectedCoinValues = new List<long>(size);
        // Example with values 1, 5 and 25 and an amount of 32: it picks 25, then 5, 1 and 1,
        // ending at exactly 32 after four chips.
        while (restSum < _Amount && j < _MaxChipsNum)
        {
            long restAmount = _Amount - restSum;
            // index only moves down, since the remainder only shrinks; at index 0 the smallest
            // value is taken even if it exceeds the remainder, so the total can overshoot the
            // amount.
            while (sortedCoinValues[index] > restAmount && index > 0)
                index--;
            selectedCoinValues.Add(sortedCoinValues[index]);
            restSum += sortedCoinValues[index];
            j++;
        }

        List<ChipType> chipTypes = new List<ChipType>(size);
        for (int i = 0; i < selectedCoinValues.Count; i++)
        {
            long coinValue = selectedCoinValues[i];
            ChipType chipType = _IChipInfo.GetChipTypeByCost(coinValue);
            // Values with no matching chip type are dropped, so the result can hold fewer chips
            // than were chosen.
            if (chipType != ChipType.none)
                chipTypes.Add(chipType);
        }
        return chipTypes;
    }
}
