using System;

/// <summary>
/// One chat message between players, as a MSG node of a message event or a thread gives it
/// (NetUtils.ParseMessage).
/// </summary>
public class Message
{
    public ulong ID { get; set; }

    public ulong ThreadID { get; set; }

    public ulong PlayerID { get; set; }

    public DateTime Date { get; set; }

    public string Text { get; set; }

    /// <summary>
    /// A deleted message is still listed; the view shows a "deleted" text instead of Text.
    /// </summary>
    public bool Deleted { get; set; }
}
