/// <summary>
/// Handler of EventSink.BalanceUpdate: the server reported the player's new balance.
/// </summary>
public delegate void BalanceUpdateEventHandler(BalanceUpdateEventsArgs _Args);
