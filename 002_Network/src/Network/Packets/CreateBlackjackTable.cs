/*
 * Parses the reply to a blackjack table creation into m_Table. It relies on the base parameterless
 * constructor, so it declares no command or callbacks of its own.
 */
namespace Network.Packets
{
    using Depracated;
    using System;
    using System.Xml.Linq;

    public class CreateBlackjackTable : Packet
    {
        private BlackjackTableInfo m_Table;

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
                            // TableInfo.Parse is given GameID.BLACKJACK and its result is cast to
                            // BlackjackTableInfo. A null result is thrown as an error, so IsOK is
                            // set only after a table was actually parsed.
                            this.m_Table = (BlackjackTableInfo) TableInfo.Parse(_Packet.SelectSingleElement("/R/P/DESK", null), GameID.BLACKJACK);
                            if (this.m_Table == null)
                            {
                                throw new Exception("Error in ROULETTE_CREATETABLE: can't parse table, null value is returned");
                            }
                            base.IsOK = true;
                        }
                    }
                }
                else
                {
                    throw new Exception("Error in BLACKJACK_CREATETABLE response format: Cant find 'CODE' attribute in R node");
                }
            }
            catch (Exception exception)
            {
                // The null-table error, like any other exception here, ends with the localized
                // invalid-format message and IsOK not set.
                Print.LogException(exception);
                base.ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, null);
            }
        }
    }
}
