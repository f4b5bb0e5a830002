/*
 * Sends all five push-notification flags in one command, and on an OK reply reads back the push
 * settings the server holds. Each flag is written as 1 for true and 0 for false. With only gifts
 * and invites enabled, the command gets -d0 -f0 -m0 -g1 -i1.
 */
namespace Network.Packets
{
    using System;
    using System.Xml.Linq;

    public class UpdateSettings : Packet
    {
        /// <summary>
        /// ResponseParser fills this from /R/P/SETTINGS/PUSHES. The success callback takes no
        /// arguments, so the value is not handed to the caller.
        /// </summary>
        private PushSettings m_PushSettings;

        /// <summary>
        /// Sends every push flag as 0 or 1, in the order of the reply's PUSHES attributes.
        /// </summary>
        public UpdateSettings(PushSettings _Settings, Action _Success, Action<string> _Failed) : base(
            string.Format("UPDATESETTINGS -d{0} -f{1} -m{2} -g{3} -i{4}", _Settings.ReceiveDailyBonus ? 1 : 0, _Settings.ReceiveFriendsActivity ? 1 : 0,
                _Settings.ReceiveMessages ? 1 : 0, _Settings.ReceiveGifts ? 1 : 0, _Settings.ReceiveInvites ? 1 : 0), _Success, _Failed)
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
                            base.ErrorMSG = element.GetStrAttr("MSG");
                        }
                        else if (attribute.Value == "OK")
                        {
                            // Other CODE values, and a reply without /R/R, leave IsOK and ErrorMSG
                            // as they were.
                            element = _Packet.SelectSingleElement("/R/P/SETTINGS/PUSHES", null);
                            this.m_PushSettings = NetUtils.ParsePushSettings(element);
                            base.IsOK = true;
                        }
                    }
                    else
                    {
                        // A missing CODE attribute throws into the catch below, which logs it and
                        // sets the localized invalid-format error.
                        throw new Exception("Error in UPDATESETTINGS response format: Cant find 'CODE' attribute in R node");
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
