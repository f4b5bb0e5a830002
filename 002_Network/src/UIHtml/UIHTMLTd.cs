/*
 * Table cell block parsed fully at creation; each height calculation also stores its result in
 * DirtyHeight, so the last computed height can be read later.
 */
namespace UIHtml
{
    using HtmlAgilityPack;

    public class UIHTMLTd : UIHTMLBlock
    {
        public UIHTMLTd()
        {
        }

        public float DirtyHeight { get; private set; }

        protected override float CalcHeight(float _Width)
        {
            return (this.DirtyHeight = base.CalcHeight(_Width));
        }

        public static UIHTMLTd Create(UINode _Group, HtmlNode _TdNode, DOM _DOM)
        {
            UIHTMLTd td = UIHTMLBlock.Create<UIHTMLTd>(_Group, _TdNode, _DOM, true);
            td.name = "td";
            return td;
        }
    }
}
