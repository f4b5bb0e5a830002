/*
 * Registers a new profile from a login, password and display name. A refused registration becomes
 * a localized message for the failure callback, which the base wraps so it reads ErrorMSG when it
 * runs.
 */
namespace Network.Packets
{
    using Depracated;
    using System;
    using System.Xml.Linq;
    using UnityEngine;

    public class CreateProfile : Packet
    {
        /// <summary>
        /// Each user-supplied value is URL-escaped so it cannot break the space-separated options.
        /// The login parameters from AppConfig are appended unescaped.
        /// </summary>
        public CreateProfile(string _Login, string _Password, string _Name, System.Action _Success, System.Action<string> _Failed, System.Action _Cancel) : base($"CREATEPROFILE -u{WWW.EscapeURL(_Login)} -p{WWW.EscapeURL(_Password)} -n{WWW.EscapeURL(_Name)} {AppConfig.LOGIN_PARAMS}", _Success, _Failed, _Cancel, true)
        {
        }

        public override void ResponseParser(XContainer _Packet)
        {
            try
            {
                XElement element = _Packet.SelectSingleElement("/R/R", null);
                if (element != null)
                {
                    XAttribute attribute = element.Attribute("CODE");
                    if (attribute != null)
                    {
                        if (attribute.Value == "ERROR")
                        {
                            string strAttr = element.GetStrAttr("ERROR_ID", string.Empty);
                            string msg = element.GetStrAttr("MSG", string.Empty);
                            // The key is built from the server's ERROR_ID, so ERROR_ID "5" looks
                            // up "LOGIN_ERROR_5", with MSG passed as the third argument. A missing
                            // ERROR_ID gives "LOGIN_ERROR_".
                            base.ErrorMSG = Language.Get("LOGIN_ERROR_" + strAttr, true, msg);
                        }
                        else
                        {
                            // Any CODE other than "ERROR" reaches this branch, but only "OK" makes
                            // IsOK true.
                            base.IsOK = attribute.Value == "OK";
                        }
                    }
                    else
                    {
                        throw new Exception("Error in CREATEPROFILE response format: Cant find 'CODE' attribute in R node");
                    }
                }
            }
            catch (Exception exception)
            {
                Print.LogException(exception);
                base.ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, null);
            }
        }
    }
}
