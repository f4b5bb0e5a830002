using System;
using System.Collections.Generic;

/// <summary>
/// A conversation as the server lists it (MSGTHREAD): its players and its latest messages.
/// </summary>
public class MessageThread
{
    public MessageThread(ulong _ID, int _ReadLimit, int _Unread, bool _Complete, List<PlayerInfo> _Players, List<Message> _Messages, DateTime _LastDate)
    {
        ID = _ID;
        ReadLimit = _ReadLimit;
        Unread = _Unread;
        Complete = _Complete;
        Players = _Players;
        Messages = _Messages;
        LastDate = _LastDate;
    }

    public ulong ID { get; set; }

    public int ReadLimit { get; set; }

    /// <summary>
    /// Number of messages the player has not read yet.
    /// </summary>
    public int Unread { get; set; }

    /// <summary>
    /// True when Messages holds the whole conversation, not only its latest part.
    /// </summary>
    public bool Complete { get; set; }

    public List<PlayerInfo> Players { get; set; }

    public List<Message> Messages { get; set; }

    public DateTime LastDate { get; set; }
}
