namespace Network.Packets
{
    public class AddTangoFriends : Packet
    {
        /// <summary>
        /// Joins the IDs with commas, so {"a","b"} gives -fa,b. It has no callbacks and no request
        /// ID.
        /// </summary>
        public AddTangoFriends(string[] _IDList) : base($"ADDTANGOFRIENDS -f{string.Join(",", _IDList)}", true)
        {
        }
    }
}
