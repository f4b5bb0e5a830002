/*
 * Paragraph block whose HTML children are all parsed at creation; the node is named p.
 */
namespace UIHtml
{
    using HtmlAgilityPack;

    public class UIHTMLParagraph : UIHTMLBlock
    {
        public static UIHTMLParagraph Create(UINode _Group, HtmlNode _TdNode, DOM _DOM)
        {
            UIHTMLParagraph paragraph = UIHTMLBlock.Create<UIHTMLParagraph>(_Group, _TdNode, _DOM, true);
            paragraph.name = "p";
            return paragraph;
        }
    }
}
