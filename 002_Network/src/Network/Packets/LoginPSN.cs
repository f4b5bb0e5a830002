/*
 * Logs in with LOGINPSN, sending the auth code as -t and the client ID as -s, neither URL-escaped.
 */
using System;

namespace Network.Packets {
    public class LoginPSN : LoginBase {
    	public LoginPSN(string _AuthCode, string _ClientId, Action<Login.ResponseArgs> _Success, Action<string> _Failed, Action _Cancelled) :
            base(string.Format("LOGINPSN -t{0} -s{1}", _AuthCode, _ClientId), _Success, _Failed, _Cancelled, false) {
        }
    }
}
