/*
 * Sends a GIFT command for a gift ID and a list of recipients, never resent, and returns the
 * parsed gift to the caller. The base receives no success callback, so the constructor installs
 * one that hands over m_Gift. ResponseParser fills m_Gift from /R/P/GIFT on an OK reply. The
 * packet is always a request because its failure callback is an Action<string>.
 */
namespace Network.Packets
{
    using Depracated;
    using System;
    using System.Xml.Linq;

    public class BuyGift : Packet
    {
        /// <summary>
        /// Null until an OK reply is parsed. The success wrapper reads it only when it runs.
        /// </summary>
        private Property m_Gift;

        public BuyGift(string _GiftID, PlayerInfo[] _Players, System.Action<Property> _Success, System.Action<string> _Failed, System.Action _Cancel) : base(string.Format("GIFT -g{0} -u{1}", _GiftID, Utility.GenerateUsersList(_Players)), null, _Failed, _Cancel, false)
        {
            base.Success = delegate {
                if (_Success != null)
                {
                    _Success(this.m_Gift);
                }
            };
        }

        /// <summary>
        /// Only CODE "OK" sets IsOK and parses the gift, while "ERROR" stores MSG. A missing CODE
        /// or any parse exception is logged and replaced with the localized invalid-format message.
        /// </summary>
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
                            this.m_Gift = NetUtils.ParseGift(_Packet.SelectSingleElement("/R/P/GIFT", null));
                        }
                    }
                    else
                    {
                        throw new Exception("Error in GIFT response format: Cant find 'CODE' attribute in R node");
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
