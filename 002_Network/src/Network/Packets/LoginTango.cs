/*
 * Logs in with LOGINTANGO, sending app ID, Tango ID, token, display name, first name and last name
 * as -i, -u, -t, -d, -f and -s. Every value except the app ID is URL-escaped before formatting.
 */
using System;

namespace Network.Packets {
    public class LoginTango : LoginBase {
        public LoginTango(string _AppID, string _TangoID, string _Token, string _DisplayName, string _FirstName, string _LastName, Action<Login.ResponseArgs> _Success,
                          Action<string> _Failed, Action _Cancelled)
            :base(string.Format("LOGINTANGO -i{0} -u{1} -t{2} -d{3} -f{4} -s{5}", _AppID,
                        UnityEngine.WWW.EscapeURL(_TangoID), UnityEngine.WWW.EscapeURL(_Token),
                        UnityEngine.WWW.EscapeURL(_DisplayName),
                        UnityEngine.WWW.EscapeURL(_FirstName), UnityEngine.WWW.EscapeURL(_LastName)),
                 _Success, _Failed, _Cancelled, false) {
        }
    }
}
