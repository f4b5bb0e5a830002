/*
 * Fetches the achievements of the player with the given ID and passes them to the success
 * callback. The constructor installs that callback around m_Achieves. ResponseParser fills
 * m_Achieves from every /R/P/ACHIEVEMENTS/ACHIEVEMENT element on an OK reply. An ERROR reply
 * stores MSG for the failure callback.
 */
namespace Network.Packets
{
    using Depracated;
    using System;
    using System.Xml.Linq;

    public class GetAchievements : Packet
    {
        /// <summary>
        /// Null until an OK reply is parsed.
        /// </summary>
        private Achievement[] m_Achieves;

        public GetAchievements(ulong _ID, System.Action<Achievement[]> _Success, System.Action<string> _Failed) : base($"GETACHIEVEMENTS -p{_ID}", null, _Failed, null, true)
        {
            base.Success = delegate {
                if (_Success != null)
                {
                    _Success(this.m_Achieves);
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
                            // IsOK is set only after parsing returns, so an exception from the
                            // parser leaves the packet failed with the invalid-format message.
                            this.m_Achieves = NetUtils.ParseAllAchives(_Packet.SelectElements("/R/P/ACHIEVEMENTS/ACHIEVEMENT", null));
                            base.IsOK = true;
                        }
                    }
                    else
                    {
                        throw new Exception("Error in GETACHIEVEMENTS response format: Cant find 'CODE' attribute in R node");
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
