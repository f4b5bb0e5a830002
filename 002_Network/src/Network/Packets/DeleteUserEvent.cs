/*
 * Deletes one user event by ID. It is always a request because the failure callback takes a
 * message.
 */
namespace Network.Packets
{
    using System;

    public class DeleteUserEvent : Packet
    {
        public DeleteUserEvent(ulong _ID, System.Action _Success, System.Action<string> _Failed) : base($"DELETEUSEREVENT -n{_ID}", _Success, _Failed, null, true)
        {
        }
    }
}
