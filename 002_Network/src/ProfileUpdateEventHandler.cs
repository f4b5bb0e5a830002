/// <summary>
/// Handler of EventSink.ProfileUpdate.
/// </summary>
public delegate void ProfileUpdateEventHandler(ProfileUpdateEventsArgs _Args);
