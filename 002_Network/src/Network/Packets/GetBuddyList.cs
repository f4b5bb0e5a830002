/*
 * Fetches the buddy list with a command that has no options and hands the parsed players to the
 * success callback. That callback is installed in the constructor and reads m_BuddyList.
 * ResponseParser fills m_BuddyList from the /R/P/BLST/BDY elements on an OK reply. The cancel and
 * failure callbacks pass straight to the base.
 */
namespace Network.Packets
{
    using Depracated;
    using System;
    using System.Xml.Linq;

    public class GetBuddyList : Packet
    {
        /// <summary>
        /// Null until an OK reply has been parsed.
        /// </summary>
        private PlayerInfo[] m_BuddyList;

        public GetBuddyList(System.Action<PlayerInfo[]> _Success, System.Action<string> _Failed, System.Action _Cancel) : base("GETBUDDYLIST", null, _Failed, _Cancel, true)
        {
            base.Success = delegate {
                if (_Success != null)
                {
                    _Success(this.m_BuddyList);
                }
            };
        }

        public override void ResponseParser(XContainer _Packet)
        {
            try
            {
                XElement element = _Packet.SelectSingleElement("/R/R", null);
                if (element != null)
                {
                    XAttribute attribute = element.Attribute("CODE");
                    if (attribute != null)
                    {
                        if (attribute.Value == "ERROR")
                        {
                            base.ErrorMSG = element.GetStrAttr("MSG");
                        }
                        else if (attribute.Value == "OK")
                        {
                            // Buddies are parsed with GameID.INVALID. IsOK follows the parse, so a
                            // parser exception ends as a failure with the invalid-format message.
                            this.m_BuddyList = NetUtils.ParseAllPlayers(_Packet.SelectElements("/R/P/BLST/BDY", null), GameID.INVALID);
                            base.IsOK = true;
                        }
                    }
                    else
                    {
                        throw new Exception("Error in GETBUDDYLIST response format: Cant find 'CODE' attribute in R node");
                    }
                }
            }
            catch (Exception exception)
            {
                Print.LogException(exception);
                base.ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, null);
            }
        }
    }
}
