/*
 * Requests the GETMESSAGETHREADS list and hands the parsed threads to the caller. The constructor
 * gives the base no success action and then installs its own Success delegate. That delegate reads
 * m_Threads only when it runs, so it passes whatever ResponseParser stored, or null if nothing was
 * stored.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Network.Packets {
    public class GetMessageThreads : Packet {
        MessageThread[] m_Threads;

        public GetMessageThreads(Action<MessageThread[]> _Success, Action<string> _Failed) :
            base("GETMESSAGETHREADS", null, _Failed, null) {
            Success = delegate {
                if (_Success != null) _Success(m_Threads);
            };
        }

        /// <summary>
        /// A null sequence yields an empty array, not null. Items keep the input order, so three
        /// MSGTHREAD elements give a three-item array.
        /// </summary>
        public static MessageThread[] ParseAllMessageThreads(IEnumerable<XElement> _Threads) {
            var Result = new List<MessageThread>();
            if (_Threads != null) {
                foreach (var Thread in _Threads) {
                    Result.Add(NetUtils.ParseMessageThread(Thread));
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
                    throw new System.Exception("Error in GETMESSAGETHREADS response format: Cant find 'CODE' attribute in R node");

                // Only "ERROR" and "OK" are handled. Any other CODE value leaves both ErrorMSG and
                // IsOK untouched.
                if (ResultAttr.Value == "ERROR")
                    ErrorMSG = RNode.GetStrAttr("MSG");
                else if (ResultAttr.Value == "OK") {
                    m_Threads = ParseAllMessageThreads(_Packet.SelectElements("/R/P/MSGTHREADS/MSGTHREAD"));
                    IsOK = true;
                }
            } catch(Exception _Exception) {
                Print.LogException(_Exception);
                ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT");
            }
        }
    }
}
