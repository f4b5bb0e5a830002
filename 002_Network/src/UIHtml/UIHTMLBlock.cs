/*
 * Base for block-level HTML containers that stack their children vertically with a 20-unit gap.
 * Create builds the node, hooks it to UIRender's screen-update event and queues the HTML node's
 * children. ParseIteration turns one queued node per call into a child UI node chosen by tag name.
 * It runs either in a loop at creation or step by step from outside. Sizes come from the children
 * unless the style fixes them: width is the widest child, height the stacked heights plus gaps.
 * Placements are redone on every screen update.
 */
namespace UIHtml
{
    using HtmlAgilityPack;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public abstract class UIHTMLBlock : UIHTMLNode
    {
        /// <summary>
        /// Gap between stacked children; the same value 20 appears as a literal in CalcHeight and
        /// in the placement code.
        /// </summary>
        private const float SPACE = 20f;
        private DOM m_DOM;
        /// <summary>
        /// HTML nodes still waiting to become children, in document order; empty once parsing is
        /// done.
        /// </summary>
        private List<HtmlNode> m_ParseList;

        protected UIHTMLBlock()
        {
        }

        /// <summary>
        /// A non-zero style height wins. Otherwise it is the children's heights plus one gap per
        /// pair, e.g. children 30, 40 and 50 high give 120 + 2 × 20 = 160. With no children it is
        /// 0.
        /// </summary>
        protected override float CalcHeight(float _Width)
        {
            if (this.NodeStyle.Height != 0f)
            {
                return this.NodeStyle.Height;
            }
            float num = 0f;
            foreach (UIHTMLNode local1 in base.Childs)
            {
                num += local1.Height;
            }
            if (base.Childs.Count > 0)
            {
                num += 20f * (base.Childs.Count - 1);
            }
            return num;
        }

        /// <summary>
        /// Each child gets its own size at the origin; its real position comes from Offset in the
        /// placement step.
        /// </summary>
        public override void CalcRectForChilds()
        {
            foreach (UIHTMLNode local1 in base.Childs)
            {
                local1.Rect = new Rect(0f, 0f, local1.Width, local1.Height);
            }
        }

        /// <summary>
        /// A non-zero style width wins; otherwise the widest child, capped at the available width,
        /// e.g. children 300 and 500 wide with 400 available give 400.
        /// </summary>
        protected override float CalcWidth(float _MaxAvaibleWidth)
        {
            if (this.NodeStyle.Width != 0f)
            {
                return this.NodeStyle.Width;
            }
            float num = 0f;
            foreach (UIHTMLNode local1 in base.Childs)
            {
                num = Mathf.Max(num, local1.Width);
            }
            return Mathf.Min(num, _MaxAvaibleWidth);
        }

        public static T Create<T>(UINode _Group, HtmlNode _HtmlNode, DOM _DOM, bool _ParseImmidiate = true) where T: UIHTMLBlock
        {
            UIHTMLBlock local1 = UITools.CreateObject<T>(_Group, "block");
            local1.Create(_HtmlNode, _DOM, _ParseImmidiate);
            return (local1 as T);
        }

        /// <summary>
        /// The OnUpdateScreen subscription is paired with the removal in DoDestroy. With
        /// _ParseImmidiate set, ParseIteration is called until the queue is empty, so the whole
        /// subtree exists on return.
        /// </summary>
        public void Create(HtmlNode _HtmlNode, DOM _DOM, bool _ParseImmidiate)
        {
            base.Create(new Rect(0f, 0f, 0f, 0f));
            UIRender.OnUpdateScreen += new Action(this.UpdateScreen);
            this.m_DOM = _DOM;
            this.InitDefaultParams(_HtmlNode, _DOM);
            this.m_ParseList = new List<HtmlNode>(_HtmlNode.ChildNodes);
            if (_ParseImmidiate)
            {
                while (!this.ParseIteration())
                {
                }
            }
        }

        private void UpdateScreen()
        {
            this.UpdateChildNodesPlacementsInternal();
        }

        protected override Rect GetContentBounding() =>
            base.GetContentBounding();

        /// <summary>
        /// Re-measures each child's height, then stacks them: the first at offset 0 and each next
        /// one after the previous plus a 20 gap. For example, heights 30 and 40 give y offsets 0
        /// and 50. Alignment is applied last.
        /// </summary>
        protected override void UpdateChildNodesPlacementsInternal()
        {
            UIHTMLNode node = null;
            foreach (UIHTMLNode local1 in base.Childs)
            {
                local1.CalcDirtyHeight();
                if (node.IsNotNULL())
                {
                    local1.Offset = new Vector2(0f, node.Offset.y + node.Height + 20f);
                }
                else
                {
                    local1.Offset = Vector2.zero;
                }
                node = local1;
            }
            base.AdjustAlign();
        }

        /// <summary>
        /// Handles only the first queued node: known tags become the matching child type, any other
        /// tag is dropped, and the node leaves the queue either way. Children for which IsNULL
        /// holds are then removed. Returns true when the queue is empty, also when it was empty on
        /// entry.
        /// </summary>
        public bool ParseIteration()
        {
            List<HtmlNode> list = new List<HtmlNode>(this.m_ParseList);
            foreach (HtmlNode local1 in list)
            {
                string name = local1.Name;
                if (name != null)
                {
                    switch (name)
                    {
                        case "hr":
                            base.Childs.Add(UIHTMLLine.Create(this, local1, this.m_DOM));
                            break;

                        case "a":
                        case "p":
                        case "h1":
                        case "h2":
                        case "h3":
                        case "#text":
                            base.Childs.Add(UIHTMLText.Create(this, local1, this.m_DOM));
                            break;

                        case "cut":
                            base.Childs.Add(UIHTMLCut.Create(this, local1, this.m_DOM));
                            break;

                        case "img":
                            base.Childs.Add(UIHTMLImage.Create(this, local1, this.m_DOM));
                            break;

                        case "table":
                            base.Childs.Add(UIHTMLTable.Create<UIHTMLTable>(this, local1, this.m_DOM));
                            break;

                        case "ul":
                            base.Childs.Add(UIHTMLList.Create(this, local1, this.m_DOM));
                            break;

                        case "div":
                            base.Childs.Add(UIHTMLDiv.Create(this, local1, this.m_DOM));
                            break;
                    }
                }
                this.m_ParseList.Remove(local1);
                break;
            }
            base.Childs.RemoveAll(_Node => _Node.IsNULL());
            return (this.m_ParseList.Count == 0);
        }

        /// <summary>
        /// Queues one more HTML node and runs one step; a step takes the first queued node, so the
        /// new node is parsed now only if the queue was already empty.
        /// </summary>
        protected void AddChildInternal(HtmlNode _AdditionalNode)
        {
            this.m_ParseList.Add(_AdditionalNode);
            this.ParseIteration();
        }

        /// <summary>
        /// Clamps each child's width to this block's width.
        /// </summary>
        protected override void AdjustWidthForChilds()
        {
            foreach (UIHTMLNode local1 in base.Childs)
            {
                local1.Width = Mathf.Min(this.Width, local1.Width);
            }
        }

        protected override void AdjustHeightForChilds()
        {
        }

        protected override void DoDestroy()
        {
            base.DoDestroy();
            UIRender.OnUpdateScreen -= new Action(this.UpdateScreen);
        }
    }
}
