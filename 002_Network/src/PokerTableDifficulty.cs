/// <summary>
/// Difficulty of a private poker desk; CreatePokerTable sends it as -a(value + 1).
/// </summary>
public enum PokerTableDifficulty
{
	Easy,
	Medium,
	Hard
}
