/*
 * Requests one blackjack table by ID and parses the reply into a TableInfo for the success
 * callback. The constructor wraps _Success in a closure that reads m_Table only when it runs, so
 * the caller gets whatever ResponseParser stored.
 */
namespace Network.Packets
{
    using System;
    using System.Xml.Linq;

    public class ShowBlackjackTable : Packet
    {
        private TableInfo m_Table;

        public ShowBlackjackTable(ulong _TableID, Action<TableInfo> _Success, Action<string> _Failed) : base(string.Format("BLACKJACK_SHOWTABLE -d{0}", _TableID), null, _Failed, null, true)
        {
            base.Success = delegate {
                if (_Success != null)
                {
                    _Success(this.m_Table);
                }
            };
        }

        public override void ResponseParser(XContainer _Packet)
        {
            try
            {
                // With no /R/R node nothing is set, and neither IsOK nor ErrorMSG changes.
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
                            // On OK the table comes from /R/P/DESK and is parsed as a blackjack
                            // table.
                            element = _Packet.SelectSingleElement("/R/P/DESK", null);
                            this.m_Table = TableInfo.Parse(element, GameID.BLACKJACK);
                            base.IsOK = true;
                        }
                    }
                    else
                    {
                        throw new Exception("Error in BJ_SHOWTABLE response format: Cant find 'CODE' attribute in R node");
                    }
                }
            }
            catch (Exception exception)
            {
                // Any exception, including the missing-CODE one above, is logged and turned into
                // the localized invalid-format message.
                Print.LogException(exception);
                base.ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, null);
            }
        }
    }
}
