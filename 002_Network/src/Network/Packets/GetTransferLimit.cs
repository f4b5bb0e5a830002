/*
 * Requests GETTRANSFERLIMIT and reports the long VALUE of /R/P/LIMIT through the success callback.
 * ResponseParser checks that the LIMIT element exists before reading it, so a reply without it is
 * treated as a format error.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets {
    public class GetTransferLimit : Packet {
        long m_Limit;

        /// <summary>
        /// Success forwards m_Limit, which is still 0 if ResponseParser never assigned it.
        /// </summary>
        public GetTransferLimit(Action<long> _Success, Action<string> _Failed) :
            base("GETTRANSFERLIMIT", null, _Failed, null) {
            Success = delegate {
                if (_Success != null) _Success(m_Limit);
            };
        }

        public override void ResponseParser(XContainer _Packet) {
            try {
                var RNode = _Packet.SelectSingleElement("/R/R");
                if (RNode == null) return;
                var ResultAttr = RNode.Attribute("CODE");
                if (ResultAttr == null)
                    throw new System.Exception("Error in GETTRANSFERLIMIT response format: Cant find 'CODE' attribute in R node");

                if (ResultAttr.Value == "ERROR")
                    ErrorMSG = RNode.GetStrAttr("MSG");
                else if (ResultAttr.Value == "OK") {
                    var LimitNode = _Packet.SelectSingleElement("/R/P/LIMIT");
                    if (LimitNode == null)
                        throw new System.Exception("Error in GETTRANSFERLIMIT response format: Cant find 'LIMIT' attribute in P node");
                    m_Limit = LimitNode.GetLongAttr("VALUE");
                    IsOK = true;
                }
            } catch(Exception _Exception) {
                Print.LogException(_Exception);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
        }
    }
}
