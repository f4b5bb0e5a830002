/*
 * Renders hr as a block holding one generated image that uses the menu_help_content_line style at
 * full width.
 */
namespace UIHtml
{
    using HtmlAgilityPack;
    using System.IO;
    using System.Linq;
    using UnityEngine;

    public class UIHTMLLine : UIHTMLBlock
    {
        public static UIHTMLLine Create(UINode _Group, HtmlNode _TdNode, DOM _DOM)
        {
            UIHTMLLine line = UIHTMLBlock.Create<UIHTMLLine>(_Group, _TdNode, _DOM, true);
            line.name = "line";
            // Line thickness is the hr's style height, at least 1, so an hr without a height gives
            // a 1-high line. The hr's own children are already parsed, so AddChildInternal builds
            // the image at once.
            object[] args = new object[] { Mathf.Max((float) 1f, (float) line.NodeStyle.Height) };
            string str = string.Format("<img uistyle=\"menu_help_content_line\" width=\"100%\" height=\"{0}\">", args);
            HtmlDocument document = new HtmlDocument();
            document.Load(new StringReader(str));
            HtmlNode node = document.DocumentNode.Descendants().FirstOrDefault<HtmlNode>(delegate (HtmlNode d) {
                return d.Name == "img";
            });
            line.AddChildInternal(node);
            return line;
        }
    }
}
