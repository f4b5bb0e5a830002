/*
 * A collapsible text node. The cut element's title attribute is shown as text, and its inner text
 * sits in a hidden paragraph below it. Layout adds a transparent button over the node. Each press
 * toggles the paragraph, recomputes the height and rebuilds the document branch.
 */
namespace UIHtml
{
    using HtmlAgilityPack;
    using System.IO;
    using System.Linq;
    using UnityEngine;

    public class UIHTMLCut : UIHTMLText
    {
        private bool m_Active;
        private UIHTMLNode m_ContentNode;
        private string m_Content;

        public static UIHTMLText Create(UINode _Group, HtmlNode _TextNode, DOM _DOM)
        {
            // The title is wrapped in a new cut element and parsed, so the base text node shows
            // the title; the original node supplies only the inner text and, at the end, the
            // style.
            string str = "<cut>" + _TextNode.GetAttributeValue("title", string.Empty) + "</cut>";
            HtmlDocument document = new HtmlDocument();
            document.Load(new StringReader(str));
            UIHTMLCut text = UIHTMLText.Create<UIHTMLCut>(_Group, document.DocumentNode.Descendants().FirstOrDefault<HtmlNode>(delegate (HtmlNode d) {
                return d.Name == "cut";
            }), _DOM) as UIHTMLCut;
            text.name = "cut";
            text.m_Content = _TextNode.InnerText;
            text.AddContent(_DOM);
            text.NodeStyle = new UIHTMLStyle(_TextNode, _DOM);
            return text;
        }

        private void AddContent(DOM _DOM)
        {
            // Only the plain inner text of the cut is kept, wrapped as a paragraph, and it starts
            // hidden.
            string str = "<p>" + this.m_Content + "</p>";
            HtmlDocument document = new HtmlDocument();
            document.Load(new StringReader(str));
            HtmlNode node = document.DocumentNode.Descendants().FirstOrDefault<HtmlNode>(delegate (HtmlNode d) {
                return d.Name == "p";
            });
            this.m_ContentNode = UIHTMLText.Create(this, node, _DOM);
            this.m_ContentNode.gameObject.SetActive(false);
            base.Childs.Add(this.m_ContentNode);
        }

        /// <summary>
        /// While open, the paragraph's height is added to the title's, e.g. 30 + 80 = 110.
        /// </summary>
        protected override float CalcHeight(float _Width)
        {
            float num = base.CalcHeight(_Width);
            if (this.m_Active)
            {
                num += this.m_ContentNode.Height;
            }
            return num;
        }

        protected override float CalcWidth(float _MaxAvaibleWidth) =>
            Mathf.Max(base.CalcWidth(_MaxAvaibleWidth), this.m_ContentNode.Width);

        public override void CalcRectForChilds()
        {
            base.CalcRectForChilds();
            // The button covers the node's rect as sized at this point and has no visible style.
            UIButton.Create(this, "button", new Rect(0f, 0f, this.Width, this.Height), string.Empty, UIStyle.none, () => {
                this.m_Active = !this.m_Active;
                this.m_ContentNode.gameObject.SetActive(this.m_Active);
                this.Height = this.CalcHeight(this.Width);
                this.RebuildDocBranch();
            }, null);
        }

        protected override void UpdateChildNodesPlacementsInternal()
        {
            // Pins the paragraph to the bottom of the node, directly below the title.
            this.m_ContentNode.Offset = new Vector2(0f, this.Height - this.m_ContentNode.Height);
        }

        protected override void AdjustWidthForChilds()
        {
            foreach (UIHTMLNode local1 in base.Childs)
            {
                local1.Width = Mathf.Min(this.Width, local1.Width);
            }
        }
    }
}
