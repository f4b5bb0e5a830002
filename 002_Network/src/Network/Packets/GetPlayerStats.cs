/*
 * Requests GETPLAYERSTATS and delivers a PlayerStatsInfo built from the /R/P/PLSTATS element.
 * Success is a closure over m_PlayerStats, so the caller's callback receives whatever
 * ResponseParser last assigned.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets {
    public class GetPlayerStats : Packet {
        PlayerStatsInfo m_PlayerStats;

        public GetPlayerStats(Action<PlayerStatsInfo> _Success, Action<string> _Failed) :
            base("GETPLAYERSTATS", null, _Failed, null) {
            Success = delegate {
                if (_Success != null) _Success(m_PlayerStats);
            };
        }

        public override void ResponseParser(XContainer _Packet) {
            try {
                var RNode = _Packet.SelectSingleElement("/R/R");
                if (RNode == null) return;
                XAttribute ResultAttr = RNode.Attribute("CODE");
                // The missing-CODE exception is caught below. The caller sees the localized
                // invalid-format message, and the thrown text only reaches the log.
                if (ResultAttr == null)
                    throw new System.Exception("Error in OBSERVE response format: Cant find 'CODE' attribute in R node");

                if (ResultAttr.Value == "ERROR")
                    ErrorMSG = RNode.GetStrAttr("MSG");
                else if (ResultAttr.Value == "OK") {
                    m_PlayerStats = new PlayerStatsInfo(_Packet.SelectSingleElement("/R/P/PLSTATS"));
                    IsOK = true;
                }
            } catch(Exception _Exception) {
                Print.LogException(_Exception);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
        }
    }
}
