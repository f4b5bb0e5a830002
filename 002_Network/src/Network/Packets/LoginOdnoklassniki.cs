/*
 * Logs in with LOGINOD using a refresh token, sent unescaped as -t, plus a fixed -o1 flag.
 */
using System;

namespace Network.Packets {
    public class LoginOdnoklassniki : LoginBase {
        public LoginOdnoklassniki(string _RefreshToken, Action<Login.ResponseArgs> _Success, Action<string> _Failed,
            Action _Cancelled)
            : base(string.Format("LOGINOD -t{0} -o1", _RefreshToken), _Success, _Failed, _Cancelled, false) {
        }
    }
}
