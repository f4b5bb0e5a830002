/*
 * Requests GETSTRANGERS and returns the players listed as BDY elements under /R/P/STRANGERS. The
 * base gets only the failure action. The constructor's Success closure forwards m_Strangers, which
 * ResponseParser fills on an "OK" reply.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets {
    public class GetStrangers : Packet {
        public GetStrangers(Action<PlayerInfo[]> _Success, Action<string> _Failed) :
            base("GETSTRANGERS", null, _Failed, null) {
            Success = delegate {
                if (_Success != null) _Success(m_Strangers);
            };
        }

        PlayerInfo[] m_Strangers;

        public override void ResponseParser(XContainer _Packet) {
            try {
                var RNode = _Packet.SelectSingleElement("/R/R");
                if (RNode == null) return;
                XAttribute ResultAttr = RNode.Attribute("CODE");
                if (ResultAttr == null)
                    throw new System.Exception("Error in GETSTRANGERS response format: Cant find 'CODE' attribute in R node");

                // Only "ERROR" and "OK" are handled. Any other CODE value leaves both ErrorMSG and
                // IsOK untouched.
                if (ResultAttr.Value == "ERROR")
                    ErrorMSG = RNode.GetStrAttr("MSG");
                else if (ResultAttr.Value == "OK") {
                    // NetUtils.ParseAllPlayers builds the array from the BDY elements, called with
                    // GameID.INVALID as its game argument.
                    m_Strangers = NetUtils.ParseAllPlayers(_Packet.SelectElements("/R/P/STRANGERS/BDY"), GameID.INVALID);
                    IsOK = true;
                }
            } catch(Exception _Exception) {
                Print.LogException(_Exception);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
        }
    }
}
