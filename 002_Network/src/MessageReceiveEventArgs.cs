/*
 * Wraps a received Message as a server event of type Message, taking the event date from the
 * message itself and defining no view of its own.
 */
using System;

public class MessageReceiveEventArgs : ServerEventArgs
{
    public MessageReceiveEventArgs() { }
    public MessageReceiveEventArgs(bool _Offline, ulong _ID, Message _Message) : base(_Offline, _Message.Date, _ID) 
    {
        Message = _Message;
    }

	/* PROPERTIES *************************************************************/
    [System.Xml.Serialization.XmlIgnore]
    public override ServerEventType Type { get { return ServerEventType.Message; } }
    public Message Message { get; set; }
}
