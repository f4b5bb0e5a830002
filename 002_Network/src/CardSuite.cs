/// <summary>
/// Card suit as sent in CARD@SUITE.
/// </summary>
public enum CardSuite
{
	Clubs,
	Diamonds,
	Hearts,
	Spades
}
