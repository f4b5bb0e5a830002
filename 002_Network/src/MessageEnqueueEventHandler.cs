/// <summary>
/// Handler of EventSink.MessageEnqueue: a received message was queued for display.
/// </summary>
public delegate void MessageEnqueueEventHandler(MessageReceiveEventArgs _Args);
