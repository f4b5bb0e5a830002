/*
 * Searches for players either by a free-text query or by a user ID, with the result limit fixed at
 * 20 in both commands. Each constructor installs a success callback that passes m_Players.
 * ResponseParser fills m_Players from the /R/P/PLAYERS/BDY elements on an OK reply. The failure
 * callback takes a message, so the packet is always a request.
 */
namespace Network.Packets
{
    using Depracated;
    using System;
    using System.Xml.Linq;
    using UnityEngine;

    public class FindUsers : Packet
    {
        private PlayerInfo[] m_Players;

        /// <summary>
        /// The query is URL-escaped so spaces or symbols cannot split the command's options.
        /// </summary>
        public FindUsers(string _Query, System.Action<PlayerInfo[]> _Success, System.Action<string> _Failed) : base($"FINDUSERS -q{WWW.EscapeURL(_Query)} -l20", null, _Failed, null, true)
        {
            base.Success = delegate {
                if (_Success != null)
                {
                    _Success(this.m_Players);
                }
            };
        }

        /// <summary>
        /// Looks up by numeric ID with the -u option instead of -q, so nothing needs escaping.
        /// </summary>
        public FindUsers(ulong _ID, System.Action<PlayerInfo[]> _Success, System.Action<string> _Failed) : base($"FINDUSERS -u{_ID} -l20", null, _Failed, null, true)
        {
            base.Success = delegate {
                if (_Success != null)
                {
                    _Success(this.m_Players);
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
                            base.IsOK = true;
                            // Players are parsed with GameID.INVALID rather than the configured
                            // game ID.
                            this.m_Players = NetUtils.ParseAllPlayers(_Packet.SelectElements("/R/P/PLAYERS/BDY", null), GameID.INVALID);
                        }
                    }
                    else
                    {
                        throw new Exception("Error in FINDUSERS response format: Cant find 'CODE' attribute in R node");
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
