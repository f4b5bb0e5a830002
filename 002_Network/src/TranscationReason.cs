/// <summary>
/// Why a transaction event credited the account (the REASON attribute, matched without case);
/// a missing reason counts as a purchase.
/// </summary>
public enum TranscationReason
{
    PURCHASE,
    PURCHASE_BONUS,
    CASINO_BONUS,
}
