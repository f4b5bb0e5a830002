/*
 * Converts an amount of money into a list of chip types, and adds chip lists back up into amounts.
 * The static ChangeChips entry point forwards to one implementation instance, which the static
 * constructor creates; ChangeChipsRelative and ChangeDownChips build on ChangeChips.
 * GetChipsAmount prices chips through IChipInfoProvider. GetNominalsForAmount is a memoised
 * recursive search over nominals, and Change turns its answer into a count per nominal index.
 * CommonChipMath is a second implementation: it searches per-nominal counts by backtracking and,
 * when no exact change exists, falls back to a greedy fill.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Subclasses supply ChangeChipsInternal. The change-making statics all reach it through
/// m_Instance, while the amount and list helpers are plain statics.
/// </summary>
public abstract class ChipMath 
{
    /// <summary>
    /// This is the one implementation used by every ChangeChips call. It is private and assigned
    /// only in the static constructor, which sets it to a SimpleChipMath before any static member
    /// runs.
    /// </summary>
    private static ChipMath m_Instance;

    static ChipMath()
    {
        if (m_Instance == null)
        {
            m_Instance = new SimpleChipMath();
        }
    }

    /// <summary>
    /// _MaxChipsNum defaults to 64 and is passed to the implementation unchanged, as is the
    /// _MinimumStack flag.
    /// </summary>
    public static List<ChipType> ChangeChips(IChipInfoProvider _IChipInfo, long _Amount, bool _MinimumStack, int _MaxChipsNum = 64) 
    {
        return m_Instance.ChangeChipsInternal(_IChipInfo, _Amount, _MinimumStack, _MaxChipsNum);
    }

    protected abstract List<ChipType> ChangeChipsInternal(IChipInfoProvider _IChipInfo, long _Amount, bool _MinimumStack, int _MaxChipsNum);

    /// <summary>
    /// Builds a list that mirrors the types of _RelativeChips, scaled by how the change amount
    /// compares to their value. Types are copied in list order rather than computed from nominals,
    /// so the list's value is not recalculated here.
    /// </summary>
    public static List<ChipType> ChangeChipsRelative(IChipInfoProvider _ChipInfo, List<Chip> _RelativeChips, long _ChangeAmount ,int _StackLimit)
    {
        // With no reference chips there is nothing to mirror, so it falls back to ordinary change
        // with the minimum-stack flag set and the stack limit as the chip cap.
        if (_RelativeChips == null || _RelativeChips.Count == 0)
        {
            return ChangeChips(_ChipInfo, _ChangeAmount, true, _StackLimit);
        }

        List<ChipType> result = new List<ChipType>();

        long relativeChipAmount = GetChipsAmount(_ChipInfo, _RelativeChips);

        // A reference set worth zero would make the ratio below divide by zero, so it takes the
        // same fallback.
        if (relativeChipAmount == 0)
        {
            return ChangeChips(_ChipInfo, _ChangeAmount, true, _StackLimit);
        }

        // The division is done in double and then narrowed to float, so a change larger than the
        // reference gives a ratio above 1.
        float changeRatio = (float)((double)_ChangeAmount / relativeChipAmount);

        // Example: 4 reference chips worth 100 and a change of 250 give ratio 2.5 and 10 chips.
        // With a stack limit of 64, the first loop copies all 4 types and the second adds 6 more.
        // A negative change gives a negative count, so both loops are skipped and the list is
        // empty.
        int chipsCount = Mathf.RoundToInt(_RelativeChips.Count * changeRatio);

        chipsCount = Mathf.Min(chipsCount, _StackLimit);

        int sameChips = Mathf.Min(chipsCount, _RelativeChips.Count);
        for (int i = 0; i < sameChips; i++)
        {
            Chip item = _RelativeChips[i];
            result.Add(item.Type);
        }

        int loopCount = Mathf.Max(0, chipsCount - sameChips);

        for (int i = 0; i < loopCount; i++)
        {
            // This loop starts from index 0 again and wraps with the modulo. In the example above,
            // the 6 extra chips take the types at indices 0, 1, 2, 3, 0, 1.
            ChipType itemType = _RelativeChips[i % _RelativeChips.Count].Type;
            result.Add(itemType);
        }
        
        return result;
    }

    /// <summary>
    /// Получить список чипов который компенсирует убывание из _Chips.
    /// </summary>
    /// <param name="_Chips">Набор чипов который хотим заменить/расширить.</param>
    public static List<ChipType> ChangeDownChips(IChipInfoProvider _ChipInfo, List<Chip> _Chips, bool _MinimumStack, int _MaxChipsNum = int.MaxValue)
    {
        // Re-changes the whole value of _Chips, so the result is a fresh breakdown of the same
        // total. The cap here defaults to int.MaxValue rather than 64.
        return ChangeChips(_ChipInfo, GetChipsAmount(_ChipInfo, _Chips), _MinimumStack, _MaxChipsNum);
    }

    /// <summary>
    /// Получить список чипов который компенсирует убывание из _Chips.
    /// </summary>
    /// <param name="_Chips">Набор чипов который хотим заменить/расширить.</param>
    public static List<ChipType> ChangeDownChips(IChipInfoProvider _ChipInfo, List<ChipType> _Chips, bool _MinimumStack, int _MaxChipsNum = int.MaxValue)
    {
        return ChangeChips(_ChipInfo, GetChipsAmount(_ChipInfo, _Chips), _MinimumStack, _MaxChipsNum);
    }

    /// <summary>
    /// Chips with a positive FakeCost are priced at that FakeCost instead of their type's cost. All
    /// the others go through the ChipType overload. A null list counts as 0. Example: two chips
    /// whose type costs 10 and one chip with FakeCost 7 add up to 27.
    /// </summary>
    public static long GetChipsAmount(IChipInfoProvider _ChipInfo, List<Chip> _Chips)
    {
        if (_Chips == null) return 0;
        var tempFreeChips = new List<Chip>();
        var tempChip = new List<Chip>();
        for (int i = 0; i < _Chips.Count; i++)
        {
            var chip = _Chips[i];
            if (chip.FakeCost > 0)
            {
                tempFreeChips.Add(chip);
            }
            else
            {
                tempChip.Add(chip);
            }
        }
        var chips = ChipListToTypeList(tempChip);
        long freeReduction = 0;
        foreach (var chip in tempFreeChips)
        {
            freeReduction += chip.FakeCost;
        }

        return GetChipsAmount(_ChipInfo, chips) + freeReduction;
    }

    /// <summary>
    /// Adds up the provider's cost for each type. Duplicates are each counted, and an empty list
    /// gives 0.
    /// </summary>
    public static long GetChipsAmount(IChipInfoProvider _ChipInfo, List<ChipType> _Chips)
    {
        long amount = 0;

        foreach (ChipType item in _Chips)
        {
            amount += _ChipInfo.GetChipCostByType(item);
        }

        return amount;
    }

    /// <summary>
    /// A null list gives an empty list and null entries are skipped, so the result can be shorter
    /// than the input.
    /// </summary>
    public static List<ChipType> ChipListToTypeList(List<Chip> _Chips)
    {
        List<ChipType> res = new List<ChipType>();
        if (_Chips == null)
        {
            return res;
        }
        for (int i = 0; i < _Chips.Count; i++)
        {
            if (_Chips[i] != null)
            {
                res.Add(_Chips[i].Type);
            }
        }

        return res;
    }

    /// <summary>
    /// This is a memoised search for the fewest chips summing to _Amount, stored in _KnownResult
    /// per amount. An amount equal to a nominal is one chip. An empty list means no combination
    /// exists.
    /// </summary>
    public static List<long> GetNominalsForAmount(List<long> _Nominals, long _Amount, Dictionary<long, List<long>> _KnownResult, int _MaxChipsCount = 64)
    {       
        // minCoins is the best chip count so far. It starts at _Amount, so a combination is kept
        // only if it uses fewer chips than the amount's own value.
        long minCoins = _Amount;

        //специальный случай, когда количество равно одному из номиналов.
        //решаем его в лоб
        if (_Nominals.Contains(_Amount))
        {
            if (!_KnownResult.ContainsKey(_Amount))
            {
                _KnownResult.Add(_Amount, new List<long>());
            }

            // The cache entry is overwritten even if it already exists, so an amount equal to a
            // nominal always answers with that single chip.
            _KnownResult[_Amount] = new List<long>() { _Amount };
            return _KnownResult[_Amount];
        }

        //уже разменивали эту сумму - берем ее из кеша
        if (_KnownResult.ContainsKey(_Amount))
        {
            return _KnownResult[_Amount];
        }

        //фильтруем номиналы, оставляем только те что не больше искомой суммы
        var filteredNominal = _Nominals.Where(r => r <= _Amount);

        // The empty entry cached here stays as the answer when no nominal leads to a combination,
        // so later lookups of this amount return empty at once.
        if (!_KnownResult.ContainsKey(_Amount))
        {
            _KnownResult.Add(_Amount, new List<long>());
        }

        //Если номер уже посчитан, и список чипов больше максимума - то менять на такую сумму не стоит
        if (_KnownResult[_Amount].Count > _MaxChipsCount)
        {
            return new List<long>();
        }

        foreach (long key in filteredNominal)
        {
            long amountWithoutCoin = _Amount - key;

            // The recursive call shares the cache but passes no cap, so it uses the default of 64.
            // An amount below every nominal finds no candidates and comes back empty.
            List<long> iterationResult = GetNominalsForAmount(_Nominals, amountWithoutCoin, _KnownResult);

            if (iterationResult == null || iterationResult.Count == 0)
            {
                //если есть неразменяемый остаток от результата, то такой номинал пропускаем
                continue;
            }

            int coinsCount = 1 + iterationResult.Count;

            // Because the comparison is strict, the first nominal that reaches the best count
            // wins, so ties depend on nominal order. Example with nominals 25, 10, 5 and amount
            // 30: key 25 leaves 5, which is a nominal, giving 2 chips [5, 25]. Key 10 reaches only
            // 3 chips and key 5 only 2, so [5, 25] stays.
            if (coinsCount < minCoins)
            {
                minCoins = coinsCount;

                if (!_KnownResult.ContainsKey(_Amount))
                {
                    _KnownResult.Add(_Amount, new List<long>());
                }

                // A new list replaces the cached one, so the sub-result's own cached list is
                // copied from, not extended.
                _KnownResult[_Amount] = new List<long>();
                _KnownResult[_Amount].AddRange(iterationResult);
                // The nominal chosen at this level is appended after the sub-result, so it comes
                // last in the list.
                _KnownResult[_Amount].Add(key);
            }
        }
        
        if (!_KnownResult.ContainsKey(_Amount))
        {
            _KnownResult.Add(_Amount, new List<long>());
        }

        return _KnownResult[_Amount];
    }

    /// <summary>
    /// Counts how often each nominal appears in _Chips, giving a list aligned with _Nominals by
    /// index. For nominals 25, 10, 5 and chips [5, 25] it gives [1, 0, 1].
    /// </summary>
    static List<int> ConvertToNominalsCount(List<long> _Nominals, IEnumerable<long> _Chips)
    {
        List<int> result = new List<int>();

        foreach (long item in _Nominals)
        {
            long tempItem = item;
            int count = _Chips.Count(r => r == tempItem);
            result.Add(count);
        }

        return result;
    }

    /// <summary>
    /// Each call starts a fresh cache, so nothing is remembered between calls. An amount that
    /// cannot be changed gives all-zero counts.
    /// </summary>
    protected static List<int> Change(long _Amount, List<long> _NominalList, bool _GetMinimumStack, int _MaxChipsNum = 64, int _StartNominalIndex = 0)
    {
        var results = GetNominalsForAmount(_NominalList, _Amount, new Dictionary<long, List<long>>(), _MaxChipsNum);
        return ConvertToNominalsCount(_NominalList, results);
    }
}

#region CommonChipMath

/// <summary>
/// An implementation whose change search is done by its own static Change and the helpers below,
/// with a greedy fallback when no exact change exists.
/// </summary>
public class CommonChipMath : ChipMath
{
    protected override List<ChipType> ChangeChipsInternal(IChipInfoProvider _IChipInfo, long _Amount, bool _MinimumStack, int _MaxChipsNum)
    {
        List<long> nominals = new List<long>();
        long[] chipCategories = _IChipInfo.ChipCategories();
        foreach (var chipCategory in chipCategories)
        {
            nominals.Add(chipCategory);
        }

        // The category order is reversed here. Every nominal index used by the helpers below
        // refers to this reversed list, and nominals[i] maps a count back to a chip type.
        nominals.Reverse();

        List<ChipType> resultChips = new List<ChipType>();

        // This call binds to CommonChipMath's own four-parameter Change. C# overload resolution
        // drops base-class candidates when an applicable method is declared in the derived class.
        List<int> nominalList = Change(_Amount, nominals, _MinimumStack, _MaxChipsNum);

        long sum = 0;
        foreach (var val in nominalList)
        {
            sum += val;
        }

        // All-zero counts mean no exact change was found, so a positive amount falls back to the
        // greedy result. Zero or negative amounts keep the all-zero counts and yield no chips.
        if (_Amount > 0 && sum == 0)
        {
            nominalList = ChangeWithCloseNotEmptyResult(_Amount, nominals);
        }

        int chipCount = 0;
        for (int i = 0; i < nominalList.Count; i++)
        {
            int nominalCount = nominalList[i];
            if (nominalCount == 0)
            {
                continue;
            }

            long nominalType = nominals[i];
            ChipType chipType = _IChipInfo.GetChipTypeByCost(nominalType);

            for (int j = 0; j < nominalCount; j++)
            {
                resultChips.Add(chipType);
                chipCount++;

                // _MaxChipsNum caps the total across all nominals. Nominals later in the list are
                // the ones cut off, and the chips' value then falls short of _Amount.
                if (chipCount >= _MaxChipsNum)
                {
                    break;
                }
            }

            if (chipCount >= _MaxChipsNum)
            {
                break;
            }
        }

        return resultChips;
    }

    /// <summary>
    /// Greedy fill that goes through the nominals in list order and gives each the largest count
    /// that keeps the running sum at or below _Amount. Example with nominals 100, 25, 5 and amount
    /// 130: it takes one 100, then one 25 (two would reach 150), then one 5, giving [1, 1, 1].
    /// </summary>
    static List<int> ChangeWithCloseNotEmptyResult(long _Amount, List<long> _NominalList)
    {
        // Passing true reverses each count list so the loop below tries the largest count first;
        // -1 means no cap.
        Dictionary<int, List<int>> avaibleMap = GetAvaibleValuesForMap(_Amount, _NominalList, true, -1);

        Dictionary<int, int> resultMap = new Dictionary<int, int>();
        long sum = 0;

        for (int i = 0; i < _NominalList.Count; i++)
        {
            if (avaibleMap[i].Count == 0)
            {
                continue;
            }

            for (int j = 0; j < avaibleMap[i].Count; j++)
            {
                // Every non-empty count list ends with 0, and the running sum never exceeds
                // _Amount. So some count always fits, and each such nominal gets an entry in
                // resultMap.
                long x = sum + (avaibleMap[i][j] * _NominalList[i]);

                if (x <= _Amount)
                {
                    sum = x;
                    resultMap.Add(i, avaibleMap[i][j]);
                    break;
                }
            }
        }


        List<int> resultVarList = InitNominalList(resultMap);

        int minCount = 0;

        foreach (var item in resultVarList)
        {
            minCount += item;
        }

        // Nothing fitted, which means the amount is below every nominal. One chip of the last
        // nominal is returned instead; for amount 3 with nominals 100, 25, 5 this gives [0, 0, 1].
        if (minCount == 0)
        {
            resultVarList.Clear();

            for (int i = 0; i < _NominalList.Count - 1; i++)
            {
                resultVarList.Add(0);
            }

            resultVarList.Add(1);
        }

        return resultVarList;
    }

    /// <summary>
    /// Looks for counts per nominal that add up to exactly _Amount. It returns them by index, or
    /// all zeros when no exact assignment is found.
    /// </summary>
    static List<int> Change(long _Amount, List<long> _NominalList, bool _GetMinimumStack, int _MaxChipsNum = -1)
    {
        Dictionary<int, int> currentMap = InitMap(_NominalList);

        // When _GetMinimumStack is true, the count lists stay ascending; since the search walks
        // each list from its end, it tries the largest count of each nominal first. When it is
        // false, the lists are reversed, so zero is tried first.
        Dictionary<int, List<int>> avaibleMap = GetAvaibleValuesForMap(_Amount, _NominalList, !_GetMinimumStack, _MaxChipsNum);

        Dictionary<int, List<int>> result = null;
        // Each nominal in turn is tried as the root of the search. The loop stops at the first one
        // that produces an assignment.
        for (int i = 0; i < _NominalList.Count; i++)
        {
            GetValidNominalNumForElement(i, _Amount, _NominalList, avaibleMap, _MaxChipsNum, out result);
            if (result != null)
            {
                break;
            }
        }


        bool defaultResult = false;
        if (result != null)
        {
            foreach (KeyValuePair<int, List<int>> item in result)
            {
                // A usable assignment pins every nominal to a single count. Any entry with more
                // than one value throws away the whole result, leaving all zeros.
                if (item.Value != null && item.Value.Count == 1)
                {
                    currentMap[item.Key] = item.Value[0];
                }
                else
                {
                    defaultResult = true;
                }
            }
        }

        if (defaultResult)
        {
            currentMap = InitMap(_NominalList);
        }

        List<int> resultVarList = InitNominalList(currentMap);
        return resultVarList;
    }

    static Dictionary<int, int> InitMap(List<long> _NominalList)
    {
        Dictionary<int, int> result = new Dictionary<int, int>();
        for (int i = 0; i < _NominalList.Count; i++)
        {
            result[i] = 0;
        }
        return result;
    }

    /// <summary>
    /// The map's keys must be exactly 0 to Count-1, since the map size sets the list length and
    /// each key is used as an index.
    /// </summary>
    static List<int> InitNominalList(Dictionary<int, int> _Map)
    {
        var result = new List<int>(new int[_Map.Count]);
        foreach (KeyValuePair<int, int> item in _Map)
        {
            result[item.Key] = item.Value;
        }
        return result;
    }

    static Dictionary<int, List<int>> GetAvaibleValuesForMap(long _Amount, List<long> _NominalList, bool _FromHightToSmall, int _MaxChipsNum = -1)
    {
        Dictionary<int, List<int>> result = new Dictionary<int, List<int>>();
        for (int i = 0; i < _NominalList.Count; i++)
        {
            result[i] = GetAvaibleValuesForTheVar(_Amount, i, _NominalList, _MaxChipsNum);
            if (_FromHightToSmall)
            {
                result[i].Reverse();
            }
        }
        return result;
    }

    /// <summary>
    /// Lists every count from 0 up to the most chips of this nominal that fit in the amount, capped
    /// when _MaxChipsNum is positive. For example, amount 45 with nominal 10 gives 0 to 4, and a
    /// negative amount gives an empty list.
    /// </summary>
    static List<int> GetAvaibleValuesForTheVar(long _Amount, int _VarIndex, List<long> _Vars, int _MaxChipsNum = -1)
    {
        List<int> result = new List<int>();

        int maxVarVal = Mathf.FloorToInt(_Amount / _Vars[_VarIndex]);

        if (_MaxChipsNum > 0)
        {
            maxVarVal = Mathf.Min(maxVarVal, _MaxChipsNum);
        }

        for (int i = 0; i <= maxVarVal; i++)
        {
            result.Add(i);
        }
        return result;
    }

    /// <summary>
    /// Backtracking search: it returns a count for _SelfIndex that, together with counts for all
    /// other nominals, makes exactly _Amount, or -1 if none exists. A list holding one value counts
    /// as pinned. A full assignment is handed back through _ResultValues.
    /// </summary>
    static int GetValidNominalNumForElement(int _SelfIndex, long _Amount, List<long> _NominalList, Dictionary<int, List<int>> _AvaibleIndicesMap, int _MaxChipsNum, out Dictionary<int, List<int>> _ResultValues)
    {
        _ResultValues = null;
        List<int> avaibleValues = new List<int>(_AvaibleIndicesMap[_SelfIndex]);

        // A nominal already pinned to one count simply returns that count.
        if (avaibleValues.Count == 1)
        {
            return avaibleValues[0];
        }

        // otherSum totals only the nominals that are already pinned; unpinned ones count as zero
        // for this check.
        long otherSum = 0;
        for (int i = 0; i < _AvaibleIndicesMap.Count; i++)
        {
            if (i == _SelfIndex)
            {
                continue;
            }
            if (_AvaibleIndicesMap[i].Count == 1)
            {
                otherSum += _NominalList[i] * _AvaibleIndicesMap[i][0];
            }
        }

        // If the pinned nominals already make the amount, this nominal must be 0. _ResultValues
        // stays null in this case.
        if (otherSum == _Amount)
        {
            return 0;
        }

        if (otherSum > _Amount)
        {
            return -1;
        }

        long iterationSum = 0;

        for (int j = avaibleValues.Count - 1; j >= 0; j--)
        {
            iterationSum = 0;
            // The dictionary copy is shallow. Entries are only ever replaced with new lists, never
            // modified, so the caller's map is left as it was.
            Dictionary<int, List<int>> tempAvailibleIndicesMap = new Dictionary<int, List<int>>(_AvaibleIndicesMap);
            tempAvailibleIndicesMap[_SelfIndex] = new List<int>(new int[] { avaibleValues[j] });

            for (int i = 0; i < _AvaibleIndicesMap.Count; i++)
            {
                if (i == _SelfIndex)
                {
                    continue;
                }

                // Each other nominal is solved recursively with this candidate and all earlier
                // answers pinned. These calls overwrite _ResultValues.
                int result = GetValidNominalNumForElement(i, _Amount, _NominalList, tempAvailibleIndicesMap, _MaxChipsNum, out _ResultValues);

                if (result < 0)
                {
                    iterationSum = -1;
                    break;
                }

                iterationSum += _NominalList[i] * result;
                tempAvailibleIndicesMap[i] = new List<int>(new int[] { result });

                // This prunes the candidate as soon as the partial total passes the amount, before
                // the remaining nominals are tried.
                if (((_NominalList[_SelfIndex] * avaibleValues[j]) + iterationSum) > _Amount)
                {
                    iterationSum = -1;
                    break;
                }
            }

            if (iterationSum < 0)
            {
                continue;
            }

            // Example with nominals 25, 10, amount 45 and ascending lists [0, 1] and [0..4]: with
            // 25 pinned to 1, the call for 10 rejects 4 and 3, because 65 and 55 exceed 45. It
            // accepts 2, so the answer is one 25 and two 10s.
            if (((_NominalList[_SelfIndex] * avaibleValues[j]) + iterationSum) == _Amount)
            {
                _ResultValues = tempAvailibleIndicesMap;
                return avaibleValues[j];
            }
        }

        return -1;
    }
}
#endregion
