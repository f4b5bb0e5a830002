/// <summary>
/// Card rank as sent in CARD@VALUE: 2..10 are their own numbers, then Jack 11, Queen 12, King 13
/// and Ace 14.
/// </summary>
public enum CardValue
{
	Two = 2,
	Three,
	Four,
	Five,
	Six,
	Seven,
	Eight,
	Nine,
	Ten,
	Jack,
	Queen,
	King,
	Ace
}
