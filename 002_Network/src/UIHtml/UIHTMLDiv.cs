/*
 * Div block whose HTML children are all parsed at creation; the node is named div.
 */
namespace UIHtml
{
    using HtmlAgilityPack;

    public class UIHTMLDiv : UIHTMLBlock
    {
        public static UIHTMLDiv Create(UINode _Group, HtmlNode _TdNode, DOM _DOM)
        {
            UIHTMLDiv div = UIHTMLBlock.Create<UIHTMLDiv>(_Group, _TdNode, _DOM, true);
            div.name = "div";
            return div;
        }
    }
}
