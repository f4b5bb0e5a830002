/// <summary>
/// State of one blackjack hand. The wire names (NetUtils.ParseHandState, BlackjackNetUtils) are
/// DEAL, BLACKJACK, BUSTED, 777, ROYAL_BLACKJACK and PLAYING; WIN, LOSE and DRAW are the round
/// results. NONE is a hand with no cards.
/// </summary>
public enum BlackjackHandState
{
	NONE,
	PLAYING,
	DEAL,
	BJ,
	BJ_ROYAL,
	SEVENS,
	BUST,
	WIN,
	LOSE,
	DRAW
}
