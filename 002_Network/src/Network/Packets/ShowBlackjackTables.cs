/*
 * Requests the blackjack tables of one category and parses every /R/P/DESKS/DESK node into a
 * TableInfo array for the success callback. ResponseParser reads the CODE attribute of /R/R. ERROR
 * copies the MSG attribute into ErrorMSG, and OK fills m_Tables and sets IsOK. Any other value
 * leaves both unchanged.
 */
namespace Network.Packets
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Xml.Linq;

    public class ShowBlackjackTables : Packet
    {
        private TableInfo[] m_Tables;

        public ShowBlackjackTables(int _CatrgoryID, Action<TableInfo[]> _Success, Action<string> _Failed) : base(string.Format("BLACKJACK_SHOWTABLES -c{0}", _CatrgoryID), null, _Failed, null, true)
        {
            // The closure reads m_Tables only when invoked, so it passes the array ResponseParser
            // stored, or null if none was stored.
            base.Success = delegate {
                if (_Success != null)
                {
                    _Success(this.m_Tables);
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
                            this.m_Tables = NetUtils.ParseAllTables(_Packet.SelectElements("/R/P/DESKS/DESK", null), GameID.BLACKJACK);
                            base.IsOK = true;
                        }
                    }
                    else
                    {
                        throw new Exception("Error in BJ_SHOWTABLES response format: Cant find 'CODE' attribute in R node");
                    }
                }
            }
            catch (Exception exception)
            {
                // A missing CODE attribute throws, lands here and becomes the localized
                // invalid-format error.
                Print.LogException(exception);
                base.ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, null);
            }
        }
    }
}
