/*
 * Logs in as a guest with LOGINGUEST, sending only the URL-escaped nickname as -n.
 */
using System;

namespace Network.Packets {
    public class LoginGuest : LoginBase {
        public LoginGuest(string _Nick, Action<Login.ResponseArgs> _Success, Action<string> _Failed, Action _Cancelled) :
            base(string.Format("LOGINGUEST -n{0}", UnityEngine.WWW.EscapeURL(_Nick)), _Success, _Failed, _Cancelled, false) {
        }
    }
}
