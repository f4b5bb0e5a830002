/*
 * Parses the reply describing one poker desk into m_Table. It relies on the base parameterless
 * constructor, so it declares no command or callbacks of its own.
 */
namespace Network.Packets
{
    using Depracated;
    using System;
    using System.Xml.Linq;

    public class Desk : Packet
    {
        private TableInfo m_Table;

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
                            // The desk is always parsed as poker. An OK reply still fails when
                            // TableInfo.Parse returns null, since IsOK mirrors whether a table
                            // came back.
                            this.m_Table = TableInfo.Parse(_Packet.SelectSingleElement("/R/P/DESK", null), GameID.POKER);
                            base.IsOK = this.m_Table != null;
                        }
                    }
                    else
                    {
                        throw new Exception("Error in DESK response format: Cant find 'CODE' attribute in R node");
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
