/// <summary>
/// Handler of EventSink.QuestUpdated.
/// </summary>
public delegate void QuestUpdatedEventHandler(QuestUpdatedEventArgs _Args);
