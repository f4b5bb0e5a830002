/*
 * Abstract base for layout nodes built from parsed HTML. Each node holds its parsed style, its
 * parent node and a list of child nodes, and keeps its size in a Unity Rect. Subclasses supply the
 * per-node steps for size, adjustment and placement. The public AdjustWidth, AdjustHeight,
 * UpdateChildNodesPlacements and Debug wrappers recurse through Childs, running a node's own step
 * before its children's. RebuildDocBranch climbs from a changed node to the root, recomputing
 * heights along the way; the root then re-lays the whole tree and raises OnSizeChanged.
 */
using System;
using System.Collections.Generic;
using HtmlAgilityPack;
using UnityEngine;

namespace UIHtml
{
	public abstract class UIHTMLNode : UINode
	{
		/// <summary>
		/// Filled in InitDefaultParams from the parent transform's UIHTMLNode. A null value marks
		/// the node as the root for RebuildDocBranch.
		/// </summary>
		public UIHTMLNode ParentHtmlNode;
		
		public UIHTMLStyle NodeStyle;
		
		/// <summary>
		/// Every recursive pass walks this list in order, and AdjustAlign shifts every entry in it.
		/// </summary>
		public List<UIHTMLNode> Childs = new List<UIHTMLNode>();
		
		public event Action OnSizeChanged;
		
		protected abstract float CalcWidth(float _MaxAvaibleWidth);
		
		protected abstract void AdjustWidthForChilds();
		
		protected abstract float CalcHeight(float _Width);
		
		protected abstract void AdjustHeightForChilds();
		
		protected abstract void UpdateChildNodesPlacementsInternal();
		
		public abstract void CalcRectForChilds();
		
		public float Width
		{
			get
			{
				return this.Rect.width;
			}
			// Rect is a struct, so it is copied, changed and assigned back whole; changing a field
			// of the returned copy alone would have no effect.
			set
			{
				Rect rect = this.Rect;
				rect.width = value;
				this.Rect = rect;
			}
		}
		
		public float Height
		{
			get
			{
				return this.Rect.height;
			}
			set
			{
				Rect rect = this.Rect;
				rect.height = value;
				this.Rect = rect;
			}
		}
		
		public Vector2 Size
		{
			get
			{
				return new Vector2(this.Width, this.Height);
			}
		}
		
		/// <summary>
		/// Expects the object to already sit under a parent transform, since transform.parent is
		/// dereferenced here.
		/// </summary>
		protected void InitDefaultParams(HtmlNode _Node, DOM _DOM)
		{
			this.NodeStyle = new UIHTMLStyle(_Node, _DOM);
			this.ParentHtmlNode = this.transform.parent.GetComponent<UIHTMLNode>();
			this.Color = this.NodeStyle.Color;
		}
		
		/// <summary>
		/// Adds nodes in post-order, so descendants come before the node itself; a root with leaf
		/// children A and B yields A, B, root.
		/// </summary>
		public void GetChilds(ref List<UIHTMLNode> _Childs)
		{
			foreach (UIHTMLNode current in this.Childs)
			{
				current.GetChilds(ref _Childs);
			}
			_Childs.Add(this);
		}
		
		/// <summary>
		/// Sizes only this node and does not recurse; children get their widths from their own
		/// calls.
		/// </summary>
		public void CalcDirtyWidth(float _MaxAvaibleWidth)
		{
			this.Width = this.CalcWidth(_MaxAvaibleWidth);
		}
		
		/// <summary>
		/// Uses the current Width, so it must follow the width step, or the height is measured
		/// against a stale width.
		/// </summary>
		public void CalcDirtyHeight()
		{
			this.Height = this.CalcHeight(this.Width);
		}
		
		public void AdjustWidth()
		{
			this.AdjustWidthForChilds();
			foreach (UIHTMLNode current in this.Childs)
			{
				current.AdjustWidth();
			}
		}
		
		public void AdjustHeight()
		{
			this.AdjustHeightForChilds();
			foreach (UIHTMLNode current in this.Childs)
			{
				current.AdjustHeight();
			}
		}
		
		public void UpdateChildNodesPlacements()
		{
			this.UpdateChildNodesPlacementsInternal();
			foreach (UIHTMLNode current in this.Childs)
			{
				current.UpdateChildNodesPlacements();
			}
		}
		
		public void Debug()
		{
			UIDebug.CreateBlackBox(this);
			foreach (UIHTMLNode current in this.Childs)
			{
				current.Debug();
			}
		}
		
		/// <summary>
		/// Applies one shared offset to every child, so their layout relative to each other is
		/// kept. It must run after the children's offsets are placed.
		/// </summary>
		protected void AdjustAlign()
		{
			Vector2 alignOffset = this.GetAlignOffset(this.GetContentBounding());
			
			foreach (UIHTMLNode current in this.Childs)
			{
				current.Offset += alignOffset;
			}
		}
		
		/// <summary>
		/// Width 200 with content 120 wide gives x = 80 for RIGHT and 40 for CENTER; content wider
		/// than the node clamps the offset to 0. LEFT and TOP leave 0.
		/// </summary>
		private Vector2 GetAlignOffset(Rect _ContentRect)
		{
			Vector2 result = Vector2.zero;
			if (this.NodeStyle.Align == ALIGN.LEFT)
			{
				result.x = 0f;
			}
			if (this.NodeStyle.Align == ALIGN.RIGHT)
			{
				result.x = Mathf.Max(0f, this.Width - _ContentRect.width);
			}
			if (this.NodeStyle.Align == ALIGN.CENTER)
			{
				result.x = 0.5f * Mathf.Max(0f, this.Width - _ContentRect.width);
			}
			if (this.NodeStyle.VAlign == VALIGN.TOP)
			{
				result.y = 0f;
			}
			if (this.NodeStyle.VAlign == VALIGN.BOTTOM)
			{
				result.y = Mathf.Max(0f, this.Height - _ContentRect.height);
			}
			if (this.NodeStyle.VAlign == VALIGN.CENTER)
			{
				result.y = 0.5f * Mathf.Max(0f, this.Height - _ContentRect.height);
			}
			return result;
		}
		
		protected virtual Rect GetContentBounding()
		{
			// The minimum starts at the node's own size and the maximum at zero. Children at x
			// 10–60 and 70–130 give a box from 10 to 130, 120 wide.
			float minX = this.Width;
			float minY = this.Height;
			float maxX = 0f;
			float maxY = 0f;
			foreach (UIHTMLNode current in this.Childs)
			{
				minX = Mathf.Min(minX, current.Rect.xMin);
				minY = Mathf.Min(minY, current.Rect.yMin);
				maxX = Mathf.Max(maxX, current.Rect.xMax);
				maxY = Mathf.Max(maxY, current.Rect.yMax);
			}
			return Rect.MinMaxRect(minX, minY, maxX, maxY);
		}
		
		protected void RebuildDocBranch()
		{
			// Only height is recomputed here; widths keep their current values.
			this.CalcDirtyHeight();
            
			// Each ancestor recomputes its own height on the way up, so the root sees updated
			// child sizes.
			if (this.ParentHtmlNode.IsNotNULL())
			{
				this.ParentHtmlNode.RebuildDocBranch();
			}
			else
			{
				// Only the root runs these, so the whole tree is adjusted and placed once per
				// rebuild.
				this.AdjustHeight();
				this.UpdateChildNodesPlacements();
				if (this.OnSizeChanged != null)
				{
					this.OnSizeChanged();
				}
			}
		}
		
		protected override void DoAwake()
		{
			base.DoAwake();
			this.OptimizeStrategy = UIOptimizeStrategy.Parallel;
		}
	}
}
