/*
 * Requests GETSETTINGS and passes the caller the push settings parsed from /R/P/SETTINGS/PUSHES.
 * The base receives only the failure action. The Success delegate set in the constructor reads
 * m_PushSettings when invoked, so it delivers what ResponseParser stored.
 */
using System;
using System.Xml.Linq;

namespace Network.Packets {
    public class GetSettings : Packet {
        public GetSettings(Action<PushSettings> _Success, Action<string> _Failed) :
            base("GETSETTINGS", null, _Failed, null) {
            Success = delegate {
                if (_Success != null) _Success(m_PushSettings);
            };
        }

        PushSettings m_PushSettings;

        public override void ResponseParser(XContainer _Packet) {
            try {
                var RNode = _Packet.SelectSingleElement("/R/R");
                if (RNode == null) return;
                XAttribute ResultAttr = RNode.Attribute("CODE");
                if (ResultAttr == null)
                    throw new System.Exception("Error in GETSETTINGS response format: Cant find 'CODE' attribute in R node");

                if (ResultAttr.Value == "ERROR")
                    ErrorMSG = RNode.GetStrAttr("MSG");
                else if (ResultAttr.Value == "OK") {
                    // Anything ParsePushSettings throws for this element is caught below. It
                    // becomes the localized invalid-format message, and IsOK is left unset by this
                    // method.
                    m_PushSettings = NetUtils.ParsePushSettings(_Packet.SelectSingleElement("/R/P/SETTINGS/PUSHES"));
                    IsOK = true;
                }
            } catch(Exception _Exception) {
                Print.LogException(_Exception);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
        }
    }
}
