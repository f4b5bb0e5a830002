namespace Network.Packets
{
    using System;

    public class AddFacebookFriends : Packet
    {
        /// <summary>
        /// Sends the token as given. The Action&lt;string&gt; base constructor makes this packet
        /// always a request.
        /// </summary>
        public AddFacebookFriends(string _Token, System.Action _Success, System.Action<string> _Failed) : base($"ADDFACEBOOKFRIENDS -t{_Token}", _Success, _Failed, null, true)
        {
        }
    }
}
