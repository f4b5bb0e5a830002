/// <summary>
/// Handler of EventSink.AchievementGot.
/// </summary>
public delegate void AchievementGotEventHandler(AchievementGotEventArgs _Args);
