/// <summary>
/// Roulette wheel kind (NetUtils.ParseRouletteType).
/// </summary>
public enum RouletteType
{
	American,
	European,
	French
}
