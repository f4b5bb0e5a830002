 /// <summary>
 /// Blackjack bet desk that gets its category from the table session and uses MinBet and Total as
 /// bet limits.
 /// </summary>
 public class BetDeskInfoBlackjack : BetDeskInfo
 {
	public void Init(Blackjack _table)
	{
		base.Init((_table.Session.Table as BlackjackTableInfo).Category);
	}

	protected override void InitBetLabels()
	{
		BlackjackCategory c = m_TableCategory as BlackjackCategory;
		SetMinBetValue(c.MinBet);
		SetMaxBetValue(c.Total);
	}
}
