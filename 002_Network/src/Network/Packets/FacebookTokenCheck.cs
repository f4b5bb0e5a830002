/*
 * Sends a Facebook token to the server and returns the player it maps to. The constructor installs
 * a success callback that passes the public PlayerInfo field. ResponseParser fills that field from
 * /R/P/PLAYER using the configured game ID.
 */
namespace Network.Packets
{
    using Depracated;
    using System;
    using System.Xml.Linq;

    public class FacebookTokenCheck : Packet
    {
        /// <summary>
        /// Null until an OK reply containing a PLAYER node has been parsed.
        /// </summary>
        public PlayerInfo PlayerInfo;

        /// <summary>
        /// The base gets a null success and a plain Action failure, so the packet is a request,
        /// with an ID suffix, only when _Failed is non-null.
        /// </summary>
        public FacebookTokenCheck(string _FacebookToken, System.Action<PlayerInfo> _Success, System.Action _Failed) : base($"FACEBOOKTOKENCHECK -t{_FacebookToken}", null, _Failed, null, true)
        {
            base.Success = delegate {
                if (_Success != null)
                {
                    _Success(this.PlayerInfo);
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
                            // IsOK is set before the player is looked up, so an OK reply without a
                            // PLAYER node still succeeds and the callback receives null.
                            base.IsOK = true;
                            XElement element2 = _Packet.SelectSingleElement("/R/P/PLAYER", null);
                            if (element2 != null)
                            {
                                this.PlayerInfo = global::PlayerInfo.Parse(element2, AppConfig.GAME_ID);
                            }
                        }
                    }
                    else
                    {
                        throw new Exception("Error in FACEBOOKTOKENCHECK response format: Cant find 'CODE' attribute in R node");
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
