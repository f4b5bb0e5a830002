/*
 * Parses a reply that names a category. On an OK CODE the ID attribute of /R/P/CATEGORY is stored,
 * and on ERROR the MSG text becomes the error.
 */
namespace Network.Packets
{
    using System;
    using System.Xml.Linq;

    public class ShowTablesForMe : Packet
    {
        private int m_Category;

        public override void ResponseParser(XContainer _Packet)
        {
            try
            {
                // A reply without /R/R leaves IsOK and ErrorMSG as they were.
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
                            XElement element2 = _Packet.SelectSingleElement("/R/P/CATEGORY", null);
                            // The ID defaults to 0 when the attribute is absent.
                            this.m_Category = element2.GetIntAttr("ID", 0);
                            base.IsOK = true;
                        }
                    }
                    else
                    {
                        throw new Exception("Error in HOWTABLESFORME response format: Cant find 'CODE' attribute in R node");
                    }
                }
            }
            catch (Exception exception)
            {
                // Any parsing exception is logged and replaced by the localized invalid-format
                // message, so callers see a single error text.
                Print.LogException(exception);
                base.ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, null);
            }
        }
    }
}
