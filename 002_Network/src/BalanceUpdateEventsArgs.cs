/*
 * Carries a balance update as two doubles, Amount and FreeAmount, set by the constructor and still
 * publicly settable.
 */
using System;

public class BalanceUpdateEventsArgs : EventArgs
{
    public BalanceUpdateEventsArgs( Double _Amount, Double _FreeAmount )
    {
        Amount      = _Amount;
        FreeAmount  = _FreeAmount;
    }

    public Double Amount { get; set; }
    public Double FreeAmount { get; set; }
}
