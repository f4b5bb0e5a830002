using System;

/// <summary>
/// A view that shows a server event. EventManager sets Return to learn when the user is done
/// with it and removes it when the queue moves on.
/// </summary>
public interface IServerEventView
{
    Action Return { get; set; }

    void Remove(bool _Immediate = false);
}
