/// <summary>
/// Handler of EventSink.ConnectionFailed: a connect attempt to the game server failed.
/// </summary>
public delegate void ConnectionFailedEventHandler();
