/*
 * Asks the server for its clock with GETTIME and passes the ulong VALUE of /R/P/TIME to the
 * completion callback. Unlike most packets here, it uses the base constructor that takes two flags
 * instead of actions, and it takes no failure callback.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets {
    public class GetTime : Packet {
        ulong m_ServerTimestamp;

        public GetTime(Action<ulong> _Complete) : base("GETTIME", true, false) {
            Success = delegate {
                if (_Complete != null) _Complete(m_ServerTimestamp);
            };
        }

        public override void ResponseParser(XContainer _Packet) {
            try {
                var RNode = _Packet.SelectSingleElement("/R/R");
                if (RNode == null) return;
                var ResultAttr = RNode.Attribute("CODE");
                if (ResultAttr == null)
                    throw new Exception("Error in GETTIME response format: Cant find 'CODE' attribute in R node");

                if (ResultAttr.Value == "ERROR")
                    ErrorMSG = RNode.GetStrAttr("MSG");
                else if (ResultAttr.Value == "OK") {
                    // Any exception while reading the TIME element or its VALUE is caught below.
                    // It is logged and turned into the invalid-format message, with IsOK left
                    // unset.
                    m_ServerTimestamp = _Packet.SelectSingleElement("/R/P/TIME").GetULongAttr("VALUE");
                    IsOK = true;
                }
            } catch(Exception _Exception) {
                Print.LogException(_Exception);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
        }
    }
}
