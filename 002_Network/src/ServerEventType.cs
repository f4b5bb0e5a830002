/// <summary>
/// The group a server event belongs to. EventManager keeps one history list per group (Message has
/// no file of its own) and never stores NotLoggable events; None is the base class default.
/// </summary>
public enum ServerEventType
{
    None,
    Achievements,
    Chips,
    Friends,
    Gifts,
    Message,
    Other,
    NotLoggable
}
