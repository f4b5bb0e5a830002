/// <summary>
/// Plain data holder for a table's bet limits, total bet and buy-in range.
/// </summary>
public class BetMinMax
{
	public double MinBet;
	public double MaxBet;
	public double TotalBet;

	public Buyin Buyins;
}
