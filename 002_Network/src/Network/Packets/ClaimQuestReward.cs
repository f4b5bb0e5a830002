/*
 * Claims the reward of one quest by ID. It is always a request, and its parser reports the outcome
 * without extracting any data from the reply.
 */
namespace Network.Packets
{
    using Depracated;
    using System;
    using System.Xml.Linq;

    public class ClaimQuestReward : Packet
    {
        public ClaimQuestReward(ulong _QuestId, System.Action _Success, System.Action<string> _Failed) : base($"CLAIMQUESTREWARD -q{_QuestId}", _Success, _Failed, null, true)
        {
        }

        /// <summary>
        /// Only CODE "OK" sets IsOK, and "ERROR" stores MSG for the failure callback. Any other
        /// CODE leaves IsOK false with no message. A missing CODE attribute or a read exception is
        /// logged and replaced by the localized invalid-format message.
        /// </summary>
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
                            base.IsOK = true;
                        }
                    }
                    else
                    {
                        throw new Exception("Error in GETQUESTREWARD response format: Cant find 'CODE' attribute in R node");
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
