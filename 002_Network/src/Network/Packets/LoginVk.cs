/*
 * Logs in with LOGINVKONTAKTE. The format order differs from the parameter order: user ID goes as
 * -u, language as -l, then auth key as -k, all unescaped.
 */
using System;

namespace Network.Packets {
    public class LoginVk : LoginBase {
        public LoginVk(string _UID, string _AuthKey, string _VkLanguage, Action<Login.ResponseArgs> _Success, 
            Action<string> _Failed, Action _Cancelled) :
            base(string.Format("LOGINVKONTAKTE -u{0} -l{1} -k{2}", _UID, _VkLanguage, _AuthKey), _Success, _Failed, _Cancelled, false) {
        }
    }
}
