/*
 * Turns a GETMESSAGETHREAD reply into one MessageThread. ResponseParser reads the CODE attribute
 * of the /R/R element. On "ERROR" it copies the reply's MSG into ErrorMSG. On "OK" it parses
 * /R/P/MSGTHREAD and then sets IsOK.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets {
    public class GetMessageThread : Packet {
        MessageThread m_MessageThread;

        public override void ResponseParser (XContainer _Packet) {
            try {
                var RNode = _Packet.SelectSingleElement("/R/R");
                // A reply with no /R/R element returns here and leaves both IsOK and ErrorMSG as
                // they were.
                if (RNode == null) return;
                XAttribute ResultAttr = RNode.Attribute("CODE");
                if (ResultAttr == null)
                    throw new System.Exception("Error in GETMESSAGETHREAD response format: Cant find 'CODE' attribute in R node");

                if (ResultAttr.Value == "ERROR")
                    ErrorMSG = RNode.GetStrAttr("MSG");
                else if (ResultAttr.Value == "OK") {
                    m_MessageThread = NetUtils.ParseMessageThread(_Packet.SelectSingleElement("/R/P/MSGTHREAD"));
                    // IsOK is set only after parsing returns, so a parse exception leaves it unset
                    // by this method.
                    IsOK = true;
                }
            } catch(Exception _Exception) {
                Print.LogException(_Exception);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
        }
    }
}
