/*
 * Sends ADDBUDDY for a user ID and interprets the reply itself. Success needs CODE "OK" on /R/R
 * and VALUE 1 on /R/P/CODE. An error reply becomes a localized message chosen by the server's
 * ERROR_ID, which the failure callback receives through the base wrapper.
 */
namespace Network.Packets
{
    using Depracated;
    using System;
    using System.Xml.Linq;

    public class AddBuddy : Packet
    {
        public AddBuddy(ulong _ID, System.Action _Success, System.Action<string> _Failed, System.Action _Cancel) : base(string.Format("ADDBUDDY -u{0}", _ID), _Success, _Failed, _Cancel, true)
        {
        }

        /// <summary>
        /// Maps codes 1 to 3 to their localized texts and returns an empty string for any other
        /// code.
        /// </summary>
        private static string ResponseCodeToString(int _Code)
        {
            switch (_Code)
            {
                case 1:
                    return Language.Get("PACKET_CODE_ADD_BUDDY_1", false, null);

                case 2:
                    return Language.Get("PACKET_CODE_ADD_BUDDY_2", false, null);

                case 3:
                    return Language.Get("PACKET_CODE_ADD_BUDDY_3", false, null);
            }
            return string.Empty;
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
                            string strAttr = element.GetStrAttr("ERROR_ID", string.Empty);
                            // With ERROR_ID "3" the key is "ADDBUDDY_ERROR_3"; without an
                            // ERROR_ID, the generic cannot-add text is used.
                            base.ErrorMSG = string.IsNullOrEmpty(strAttr) ? Language.Get("ERROR_PACKET_CANT_ADD_BUDDY", false, null) : Language.Get("ADDBUDDY_ERROR_" + strAttr, false, null);
                        }
                        else if (attribute.Value == "OK")
                        {
                            int intAttr = _Packet.SelectSingleElement("/R/P/CODE", null).GetIntAttr("VALUE", 0);
                            // An OK reply whose VALUE is anything but 1 still leaves IsOK false.
                            base.IsOK = intAttr == 1;
                        }
                    }
                    else
                    {
                        throw new Exception("Error in ADDBUDDY response format: Cant find 'CODE' attribute in R node");
                    }
                }
            }
            catch (Exception exception)
            {
                Print.LogException(exception);
                // Any parse error ends with the buddy-specific message rather than the generic
                // invalid-format one.
                base.ErrorMSG = Language.Get("ERROR_PACKET_CANT_ADD_BUDDY", false, null);
            }
        }
    }
}
