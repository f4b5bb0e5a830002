/*
 * Requests one page of a user's gifts with GETGIFTS, sending the user ID, start and count as -u,
 * -n and -c. ResponseParser stores the GIFTS_COUNT attribute and the parsed GIFT elements. Success
 * then hands the caller the requested start, that count and the parsed array, in that order.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Network.Packets {
    public class GetProperty : Packet {
        Property[] m_Gifts;
        int m_GiftsCount;

        /// <summary>
        /// Example: _ID 42, _Start 20 and _Num 10 produce "GETGIFTS -u42 -n20 -c10".
        /// </summary>
        public GetProperty(ulong _ID, int _Start, int _Num, Action<int, int, Property[]> _Success, Action<string> _Failed) :
            base(string.Format("GETGIFTS -u{0} -n{1} -c{2}", _ID, _Start, _Num), null, _Failed, null) {
            Success = delegate {
                if (_Success != null) _Success(_Start, m_GiftsCount, m_Gifts);
            };
        }

        /// <summary>
        /// A null sequence gives an empty array. Each GIFT element becomes one Property through
        /// NetUtils.ParseGift, in input order.
        /// </summary>
        Property[] ParseAllGifts(IEnumerable<XElement> _Gifts) {
            var Result = new List<Property>();
            if (_Gifts != null) {
                foreach (var Gift in _Gifts) {
                    Result.Add(NetUtils.ParseGift(Gift));
                }
            }
            return Result.ToArray();
        }

        public override void ResponseParser(XContainer _Packet) {
            try {
                var RNode = _Packet.SelectSingleElement("/R/R");
                if (RNode == null) return;
                XAttribute ResultAttr = RNode.Attribute("CODE");
                if (ResultAttr == null)
                    throw new System.Exception("Error in GETGIFTS response format: Cant find 'CODE' attribute in R node");

                if (ResultAttr.Value == "ERROR")
                    ErrorMSG = RNode.GetStrAttr("MSG");
                else if (ResultAttr.Value == "OK") {
                    var GiftsNode = _Packet.SelectSingleElement("/R/P/GIFTS");
                    // A missing GIFTS node is thrown as a format error. IsOK then stays unset by
                    // this method, and the caller gets the localized invalid-format message.
                    if (GiftsNode == null)
                        throw new System.Exception("Error in GETGIFTS response format: Cant find 'GIFTS' node in P node");
                    m_GiftsCount = GiftsNode.GetIntAttr("GIFTS_COUNT");
                    m_Gifts = ParseAllGifts(GiftsNode.SelectElements("GIFT"));
                    IsOK = true;
                }
            } catch(Exception _Exception) {
                Print.LogException(_Exception);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
        }
    }
}
