/*
 * Logs in with LOGINTOKEN, sending the token unescaped as -t. It passes false where LoginFacebook
 * passes its _Resend flag.
 */
using System;

namespace Network.Packets {
    public class LoginToken : LoginBase {
        public LoginToken(string _Token, Action<Login.ResponseArgs> _Success, Action<string> _Failed, Action _Cancelled) :
            base(string.Format("LOGINTOKEN -t{0}", _Token), _Success, _Failed, _Cancelled, false) {
        }
    }
}
