/// <summary>
/// Handler of EventSink.DisconnectedFromServer: an established link to the game server was lost.
/// </summary>
public delegate void DisconnectedFromServerEventHandler();
