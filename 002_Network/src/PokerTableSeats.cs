/// <summary>
/// Lobby filter on the number of seats at a poker desk.
/// </summary>
public enum PokerTableSeats
{
	Any,
	Seats2,
	Seats5,
	Seats9
}
