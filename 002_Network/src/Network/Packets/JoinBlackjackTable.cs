/*
 * Joins a blackjack table with BLACKJACK_JOIN, sending table ID, place and amount as -d, -p and
 * -m. It passes the parsed DESK element to the success callback. Unlike the other packets here, it
 * also forwards a cancel action to the base.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets {
    public class JoinBlackjackTable : Packet {
        BlackjackTableInfo m_Table;
        /// <summary>
        /// Example: _TableID 7, _Place 2 and _Amount 500 produce "BLACKJACK_JOIN -d7 -p2 -m500".
        /// </summary>
        public JoinBlackjackTable(ulong _TableID, int _Place, long _Amount, Action<BlackjackTableInfo> _Success, Action<string> _Failed, Action _Cancel) :
            base(string.Format("BLACKJACK_JOIN -d{0} -p{1} -m{2}", _TableID, _Place, _Amount), null, _Failed, _Cancel) {
            Success = delegate {
                if (_Success != null) _Success(m_Table);
            };
        }

        public override void ResponseParser(XContainer _Packet) {
            try {
                var RNode = _Packet.SelectSingleElement("/R/R");
                if (RNode == null) return;
                XAttribute ResultAttr = RNode.Attribute("CODE");
                if (ResultAttr == null)
                    throw new System.Exception("Error in BLACKJACK_JOIN response format: Cant find 'CODE' attribute in R node");

                if (ResultAttr.Value == "ERROR")
                    ErrorMSG = RNode.GetStrAttr("MSG");
                else if (ResultAttr.Value == "OK") {
                    // If Parse returns a TableInfo that is not a BlackjackTableInfo, this cast
                    // throws. The catch below then reports the reply as an invalid format.
                    m_Table = (BlackjackTableInfo)TableInfo.Parse(_Packet.SelectSingleElement("/R/P/DESK"), GameID.BLACKJACK);
                    // A null parse result leaves IsOK false, and in that case no ErrorMSG is set
                    // here either.
                    IsOK = m_Table != null;
                }
            } catch(Exception _Exception) {
                Print.LogException(_Exception);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
        }
    }
}
