/*
 * Logs in with a web token that is sent unescaped under the -s flag, not -t. The final base
 * argument is false.
 */
using System;

namespace Network.Packets {
    public class LoginWeb : LoginBase {
        public LoginWeb(string _Token, Action<Login.ResponseArgs> _Success, Action<string> _Failed, Action _Cancelled) :
            base(string.Format("LOGINPOKERISTAPI -s{0}", _Token), _Success, _Failed, _Cancelled, false) {
        }
    }
}
