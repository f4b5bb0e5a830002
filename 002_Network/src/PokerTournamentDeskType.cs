/// <summary>
/// DESK@DESKTYPE of a poker desk: 0, 1 and 9 are ordinary tables (TableInfo.Parse); Sit'n'Go and
/// the shootout rounds are tournaments (PokerTableInfo.IsTournament).
/// </summary>
public enum PokerTournamentDeskType
{
	Regular = 0,
	Private = 1,
	Sitngo = 2,
	ShootoutRound1 = 3,
	ShootoutRound2 = 4,
	ShootoutRound3 = 5
}
