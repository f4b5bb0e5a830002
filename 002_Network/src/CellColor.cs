/// <summary>
/// Colour of a roulette number (Cell.GetCellColor).
/// </summary>
public enum CellColor
{
	Unknown,
	Red,
	Black,
	Green
}
