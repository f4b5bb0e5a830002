/*
 * Logs in with LOGINFACEBOOK and the unescaped token as -t. Unlike the other logins, the caller
 * chooses the final base argument through _Resend.
 */
using System;

namespace Network.Packets {
    public class LoginFacebook : LoginBase {
        public LoginFacebook(string _Token, Action<Login.ResponseArgs> _Success, Action<string> _Failed, Action _Cancelled, bool _Resend) :
            base(string.Format("LOGINFACEBOOK -t{0}", _Token), _Success, _Failed, _Cancelled, _Resend) {
        }
    }
}
