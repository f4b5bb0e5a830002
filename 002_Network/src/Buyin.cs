/// <summary>
/// Minimum and maximum buy-in amounts. ToString formats them compactly as "$min/max" and shows ∞
/// once the maximum reaches 999999999999.
/// </summary>
public class Buyin
{
	public double MinBuyin;
	public double MaxBuyin;

	public Buyin()
	{		
	}

	public Buyin(double _MinAmount, double _MaxAmount)
	{
		MinBuyin = _MinAmount;
		MaxBuyin = _MaxAmount;
	}

	public override string ToString()
	{
		string minStr = Utility.CashToCompactString(MinBuyin);
		string maxStr = MaxBuyin < 999999999999.0 ? Utility.CashToCompactString(MaxBuyin) : "∞";
		
		return string.Format("${0}/{1}", minStr, maxStr);
	}
}
