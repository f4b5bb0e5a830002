/*
 * Requests current information for a set of desks and returns the refreshed TableInfo array. The
 * command lists each desk by server ID and desk ID, and the packet is always a request. The
 * installed success callback passes m_Tables, which ResponseParser fills from every
 * /R/P/DESKS/DESK element on an OK reply.
 */
namespace Network.Packets
{
    using Depracated;
    using System;
    using System.Xml.Linq;
    using UnityEngine;

    public class DesksInfo : Packet
    {
        private TableInfo[] m_Tables;

        public DesksInfo(TableInfo[] _Tables, System.Action<TableInfo[]> _Success, System.Action<string> _Failed) : base(string.Format("DESKSINFO -d{0}", GenerateTablesList(_Tables)), null, _Failed, null, true)
        {
            base.Success = delegate {
                if (_Success != null)
                {
                    _Success(this.m_Tables);
                }
            };
        }

        /// <summary>
        /// Formats each table as ServerID:ID and joins them with commas, so tables (1, 10) and (2,
        /// 20) give "1:10,2:20". An empty array gives an empty list, which sends "DESKSINFO -d".
        /// </summary>
        private static string GenerateTablesList(TableInfo[] _Tables)
        {
            string[] strArray = new string[_Tables.Length];
            for (int i = 0; i < _Tables.Length; i++)
            {
                strArray[i] = string.Format("{0}:{1}", _Tables[i].ServerID, _Tables[i].ID);
            }
            return string.Join(",", strArray);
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
                            // Every desk in the reply is parsed as a poker desk. IsOK is set only
                            // after parsing returns, so a parser exception ends as a failure.
                            this.m_Tables = NetUtils.ParseAllTables(_Packet.SelectElements("/R/P/DESKS/DESK", null), GameID.POKER);
                            base.IsOK = true;
                        }
                    }
                    else
                    {
                        throw new Exception("Error in DESKSINFO response format: Cant find 'CODE' attribute in R node");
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
