/*
 * Asks the server for a private poker desk and reports the new desk ID. GetCommand assembles the
 * options before the base constructor runs, and the base always marks the packet as a request. The
 * constructor installs a success callback that hands over m_DeskId once ResponseParser has read it
 * from /R/P/DESK.
 */
namespace Network.Packets
{
    using Depracated;
    using System;
    using System.Xml.Linq;

    public class CreatePokerTable : Packet
    {
        /// <summary>
        /// Stays 0 until an OK reply with a DESK node is parsed.
        /// </summary>
        private ulong m_DeskId;

        public CreatePokerTable(PokerDeskSelectionType _DeskSelectionType, PokerTableDifficulty _Difficulty, double _MinBet, int _Places, PokerSpeedType _Speed, System.Action<ulong> _Success, System.Action<string> _Failed, System.Action _Cancel) : base(GetCommand(_DeskSelectionType, _Difficulty, _MinBet, _Places, _Speed), null, _Failed, _Cancel, true)
        {
            base.Success = delegate {
                if (_Success != null)
                {
                    _Success(this.m_DeskId);
                }
            };
        }

        /// <summary>
        /// Adds -b with the minimum bet only for the Bet selection type, and -a with the difficulty
        /// only for the Difficulty type. It then always adds -n with the place count and -s for the
        /// speed. For example, Bet, 50, 6 places and NORMAL give "CREATEPRIVATEDESK -b50 -n6 -s0 ",
        /// trailing space included.
        /// </summary>
        private static string GetCommand(PokerDeskSelectionType _DeskSelectionType, PokerTableDifficulty _Difficulty, double _MinBet, int _Places, PokerSpeedType _Speed)
        {
            string str = "CREATEPRIVATEDESK ";
            if (_DeskSelectionType == PokerDeskSelectionType.Bet)
            {
                str = str + $"-b{_MinBet} ";
            }
            if (_DeskSelectionType == PokerDeskSelectionType.Difficulty)
            {
                // The difficulty is raised by one and the "D" format writes its numeric value, so
                // a difficulty whose value is 0 is sent as -a1.
                str = str + $"-a{((PokerTableDifficulty) (_Difficulty + 1)).ToString("D")} ";
            }
            str = str + $"-n{_Places} ";
            // Speeds other than NORMAL and FAST add no -s option.
            switch (_Speed)
            {
                case PokerSpeedType.NORMAL:
                    str = str + "-s0 ";
                    break;

                case PokerSpeedType.FAST:
                    str = str + "-s1 ";
                    break;
            }
            return str;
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
                            // An OK reply without a DESK node is treated as a format error, so
                            // IsOK is only set together with a desk ID.
                            XElement element2 = _Packet.SelectSingleElement("/R/P/DESK", null);
                            if (element2 != null)
                            {
                                base.IsOK = true;
                                this.m_DeskId = element2.GetULongAttr("ID");
                            }
                            else
                            {
                                throw new Exception("Error in CREATEPRIVATEDESK: can't find 'DESK' node");
                            }
                        }
                    }
                    else
                    {
                        throw new Exception("Error in CREATEPRIVATEDESK: can't find 'CODE' attribute in R node");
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
