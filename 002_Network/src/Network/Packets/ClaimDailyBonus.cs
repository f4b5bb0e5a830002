/*
 * Claims or rejects the daily bonus and passes the parsed bonus state to both outcomes. The
 * constructor always makes a resent request. It replaces both callbacks: success gets the
 * DailyBonusInfo, and failure gets it together with ErrorMSG. Both read the field when they run,
 * after ResponseParser has filled it.
 */
namespace Network.Packets
{
    using Depracated;
    using System;
    using System.Xml.Linq;

    public class ClaimDailyBonus : Packet
    {
        /// <summary>
        /// Set only by ResponseParser. It stays null if the reply has no /R/R or no CODE attribute.
        /// </summary>
        private DailyBonusInfo m_DailyBonusInfo;

        /// <summary>
        /// Convert.ToInt32 turns the flag into -r1 when rejecting and -r0 when claiming.
        /// </summary>
        public ClaimDailyBonus(bool _Reject, System.Action<DailyBonusInfo> _Success, System.Action<DailyBonusInfo, string> _Failed) : base($"CLAIMDAILYBONUS -r{Convert.ToInt32(_Reject)}", true, true)
        {
            base.Success = delegate {
                if (_Success != null)
                {
                    _Success(this.m_DailyBonusInfo);
                }
            };
            base.Failed = delegate {
                if (_Failed != null)
                {
                    _Failed(this.m_DailyBonusInfo, base.ErrorMSG);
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
                            base.ErrorMSG = element.GetStrAttr("MSG");
                        }
                        else if (attribute.Value == "OK")
                        {
                            base.IsOK = true;
                        }
                        // Built from /R/P/DAILY_BONUS for every CODE value, including "ERROR", so
                        // the failure callback also receives the bonus state.
                        this.m_DailyBonusInfo = new DailyBonusInfo(_Packet.SelectSingleElement("/R/P/DAILY_BONUS", null));
                    }
                    else
                    {
                        throw new Exception("Error in CLAIMDAILYBONUS response format: Cant find 'CODE' attribute in R node");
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
