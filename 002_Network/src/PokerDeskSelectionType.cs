/// <summary>
/// How a poker desk was chosen, PLAYER@DESK_SELECTION_TYPE.
/// </summary>
public enum PokerDeskSelectionType
{
	Bet,
	Difficulty
}
