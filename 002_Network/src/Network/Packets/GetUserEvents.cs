/*
 * Fetches user events with GETUSEREVENTS. On success it passes each /R/P/EVENTS/EVENT element to
 * NetUtils.ProcessEvent together with the offline flag given to the constructor. ResponseParser
 * only stores the selected elements; the handling of each event happens later, in the Success
 * delegate.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Network.Packets {
    public class GetUserEvents : Packet {
        IEnumerable<XElement> m_EventsNodes;

        public GetUserEvents(bool _Offline) : base("GETUSEREVENTS", true, true) {
            Success = delegate {
                // Events go to ProcessEvent in the order the selection yields them. The loop reads
                // m_EventsNodes, which ResponseParser assigns on an "OK" reply.
                foreach (var Node in m_EventsNodes) {
                    NetUtils.ProcessEvent(_Offline, Node);
                }
            };
        }

        public override void ResponseParser(XContainer _Packet) {
            try {
                var RNode = _Packet.SelectSingleElement("/R/R");
                if (RNode == null) return;
                XAttribute ResultAttr = RNode.Attribute("CODE");
                if (ResultAttr == null)
                    throw new System.Exception("Error in GETUSEREVENTS response format: Cant find 'CODE' attribute in R node");

                if (ResultAttr.Value == "ERROR")
                    ErrorMSG = RNode.GetStrAttr("MSG");
                else if (ResultAttr.Value == "OK") {
                    m_EventsNodes = _Packet.SelectElements("/R/P/EVENTS/EVENT");
                    IsOK = true;
                }
            } catch(Exception _Exception) {
                Print.LogException(_Exception);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
        }
    }
}
