/*
 * Pairs a bet amount with the table cell it was placed on.
 */
using UnityEngine;

public struct BetInfo
{
    public double Amount;
    public Cell Cell;

    public BetInfo(double _Amount, Cell _Cell)
    {
        Amount = _Amount;
        Cell = _Cell;
    }
}
