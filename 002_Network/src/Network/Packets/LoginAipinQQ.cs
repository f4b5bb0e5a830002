/*
 * Logs in through QQ with LOGINQQ. The open ID and token are URL-escaped, but the app ID is sent
 * as given. It passes false as the final base argument.
 */
using System;

namespace Network.Packets {
    public class LoginAipinQQ : LoginBase {
        public LoginAipinQQ(string _AppID, string _OpenId, string _Token, Action<Login.ResponseArgs> _Success, Action<string> _Failed, Action _Cancelled) :
            base(string.Format("LOGINQQ -i{0} -u{1} -t{2}", _AppID, UnityEngine.WWW.EscapeURL(_OpenId), UnityEngine.WWW.EscapeURL(_Token)), _Success, _Failed, _Cancelled, false) {
        }
    }
}
