/*
 * Builds ul as a table. Each li becomes a row of a 40-wide right-aligned marker cell, a 10-wide
 * empty gap cell and a cell with the item's inner HTML, and spacer rows can separate items. Each
 * row is written as HTML, parsed, and passed through the table's ParseTr and AddRow.
 */
namespace UIHtml
{
    using HtmlAgilityPack;
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using UnityEngine;

    public class UIHTMLList : UIHTMLTable
    {
        /// <summary>
        /// Overwritten in ParseChilds from the numeric attribute, which defaults to false.
        /// </summary>
        private bool m_Numeric = true;
        private float m_Space;
        private const string NON_NUMERIC_ITERATOR = "-";

        public UIHTMLList()
        {
        }

        public static UIHTMLList Create(UINode _Group, HtmlNode _TableNode, DOM _DOM)
        {
            UIHTMLList list = UIHTMLTable.Create<UIHTMLList>(_Group, _TableNode, _DOM);
            list.Init(_TableNode);
            return list;
        }

        /// <summary>
        /// Marker cell text: the given symbol, or a dash when none is given.
        /// </summary>
        private string GetPrefixNode(string _Symbol = null)
        {
            object[] args = new object[] { (_Symbol == null) ? "-" : _Symbol };
            return string.Format("<td width=\"40\" align=\"right\" valign=\"top\">{0}</td><td width=\"10\"></td>", args);
        }

        private void Init(HtmlNode _Node)
        {
            this.NodeStyle.VAlign = VALIGN.TOP;
        }

        protected override void ParseChilds(HtmlNode _HtmlNode)
        {
            // The space attribute is parsed with the invariant culture; an unparsable value leaves
            // the spacer height at 0.
            string attributeValue = _HtmlNode.GetAttributeValue("space", "0");
            float space;
            if (float.TryParse(attributeValue, NumberStyles.Any, CultureInfo.InvariantCulture, out space))
            {
                this.m_Space = space;
            }
            // Only a case-insensitive numeric="true" numbers the items. Numbering counts li
            // elements only, so items read 1, 2, 3 even with other nodes between them.
            this.m_Numeric = _HtmlNode.GetAttributeValue("numeric", "false").ToLowerInvariant() == "true";
            int itemNumber = 0;
            int childPosition = 1;
            foreach (HtmlNode node in _HtmlNode.ChildNodes)
            {
                if (node.Name == "li")
                {
                    string format = "<tr>{0}<td valign=\"top\">{1}</td></tr>";
                    string symbol;
                    if (this.m_Numeric)
                    {
                        itemNumber = itemNumber + 1;
                        symbol = itemNumber.ToString();
                    }
                    else
                    {
                        symbol = null;
                    }
                    string str = string.Format(format, this.GetPrefixNode(symbol), node.InnerHtml);
                    HtmlDocument document = new HtmlDocument();
                    document.Load(new StringReader(str));
                    this.AddRow(this.ParseTr(document.DocumentNode.Descendants().FirstOrDefault<HtmlNode>(delegate (HtmlNode d) {
                        return d.Name == "tr";
                    })), base.NodeStyle.Align);
                    // childPosition counts every child node, not only items, so a trailing whitespace
                    // node after the last li still gets a spacer added after it.
                    if (childPosition != _HtmlNode.ChildNodes.Count)
                    {
                        object[] objArray3 = new object[] { this.m_Space };
                        // The spacer row has three cells, one per column, each as tall as the
                        // space value. In a ul whose only children are two li elements, the first
                        // item gets a spacer and the second does not.
                        string str2 = string.Format("<tr><td height=\"{0}\"></td><td height=\"{0}\"></td><td height=\"{0}\"></td></tr>", objArray3);
                        HtmlDocument document2 = new HtmlDocument();
                        document2.Load(new StringReader(str2));
                        this.AddRow(this.ParseTr(document2.DocumentNode.Descendants().FirstOrDefault<HtmlNode>(delegate (HtmlNode d) {
                            return d.Name == "tr";
                        })), base.NodeStyle.Align);
                    }
                }
                childPosition++;
            }
        }
    }
}
