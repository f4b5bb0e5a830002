/*
 * Root block of a DOM: its children are parsed step by step by the DOM rather than at creation,
 * and content aligns to the top.
 */
namespace UIHtml
{
    using HtmlAgilityPack;

    public class UIHTMLBody : UIHTMLBlock
    {
        public static UIHTMLBody Create(UINode _Group, HtmlNode _HtmlNode, DOM _DOM)
        {
            UIHTMLBody use = UIHTMLBlock.Create<UIHTMLBody>(_Group, _HtmlNode, _DOM, false);
            use.NodeStyle.VAlign = VALIGN.TOP;
            return use;
        }
    }
}
