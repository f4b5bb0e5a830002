/*
 * Spends a lottery ticket and reports the player's LOTTERY_TICKETS value from the reply.
 * ResponseParser stores that attribute from /R/P/PLAYER, defaulting to 0, and the success closure
 * passes it on when it runs.
 */
namespace Network.Packets
{
    using System;
    using System.Xml.Linq;

    public class UseLotteryTicket : Packet
    {
        private int m_TicketNum;

        /// <summary>
        /// The same _Failed action serves as both the failure and the cancel handler, so a
        /// cancelled request looks like a failure to the caller.
        /// </summary>
        public UseLotteryTicket(Action<int> _Success, Action _Failed) : base("USELOTTERYTICKET", null, _Failed, _Failed, true)
        {
            base.Success = delegate {
                if (_Success != null)
                {
                    _Success(this.m_TicketNum);
                }
            };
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
                            // ERROR copies the MSG attribute into ErrorMSG and does not set IsOK.
                            base.ErrorMSG = element.GetStrAttr("MSG");
                        }
                        else if (attribute.Value == "OK")
                        {
                            XElement element2 = _Packet.SelectSingleElement("/R/P/PLAYER", null);
                            this.m_TicketNum = element2.GetIntAttr("LOTTERY_TICKETS", 0);
                            base.IsOK = true;
                        }
                    }
                    else
                    {
                        throw new Exception("Error in USELOTTERYTICKET response format: Cant find 'CODE' attribute in R node");
                    }
                }
            }
            catch (Exception exception)
            {
                // Exceptions, including a missing CODE attribute, are logged and replaced by the
                // localized invalid-format message.
                Print.LogException(exception);
                base.ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, null);
            }
        }
    }
}
