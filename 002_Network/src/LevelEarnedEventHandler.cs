/// <summary>
/// Handler of EventSink.LevelEarned.
/// </summary>
public delegate void LevelEarnedEventHandler(LevelEarnedEventArgs _Args);
