/*
 * Renders a text HTML node as wrapped lines made of plain labels and clickable link buttons.
 * Create flattens the node's children into one content string, records the span of each a child as
 * a Link, decodes a few entities and removes blank lines, and returns null when no text is left.
 * Sizes come from the UIStyle measurements. CalcRectForChilds wraps the content, cuts each line
 * into plain and link fragments, and creates one node per fragment. Fragments run right to left
 * when the line holds right-to-left text or the node is right-aligned. Childs stays empty, so the
 * adjust and placement overrides have nothing to do.
 */
using System;
using System.Collections.Generic;
using HtmlAgilityPack;
using UnityEngine;

namespace UIHtml
{
	public class UIHTMLText : UIHTMLNode
	{
		/// <summary>
		/// Position and Length are character offsets into m_Content.
		/// </summary>
		private struct Link
		{
			public string HyperLink;
			
			public int Position;
			
			public int Length;
		}
		
		private string m_Content;
		
		private List<UIHTMLText.Link> m_Links;
		
		protected UIStyle Style { get; set; }
		
		protected UIStyle LinkStyle { get; set; }
		
		public static UIHTMLText Create(UINode _Group, HtmlNode _TextNode, DOM _DOM)
		{
			return UIHTMLText.Create<UIHTMLText>(_Group, _TextNode, _DOM);
		}
		
		/// <summary>
		/// Each child's text is cleaned on its own and then appended. Children "Go to " and an a
		/// with "site" give "Go to site", with a link at Position 6 and Length 4.
		/// </summary>
		public static UIHTMLText Create<T>(UINode _Group, HtmlNode _TextNode, DOM _DOM) where T : UIHTMLText
        {
			string text = string.Empty;
			List<UIHTMLText.Link> links = new List<UIHTMLText.Link>();
			if (_TextNode.ChildNodes != null && _TextNode.ChildNodes.Count > 0)
			{
				foreach (HtmlNode child in _TextNode.ChildNodes)
				{
					string childText = UIHTMLText.FixHtmlSymbols(child.InnerText);
					
					childText = UIHTMLText.RemoveEmptyLines(childText) ?? string.Empty;
					if (child.Name == "a")
					{
						links.Add(new UIHTMLText.Link
                        {
							HyperLink = child.GetAttributeValue("href", string.Empty),
							Length = childText.Length,
							Position = text.Length
						});
					}
					text += childText;
				}
			}
			else
			{
				// With no children, the node's whole InnerText is used; if nothing is left after
				// cleaning, the check below catches it.
				text = UIHTMLText.FixHtmlSymbols(_TextNode.InnerText);
				text = UIHTMLText.RemoveEmptyLines(text);
			}
			// Callers get null instead of a node when the text is empty.
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}
			UIHTMLText uIHTMLText = UITools.CreateObject<T>(_Group, "htmltext");
			uIHTMLText.Create(new Rect(0f, 0f, 0f, 0f));
			uIHTMLText.InitDefaultParams(_TextNode, _DOM);
			uIHTMLText.m_Content = text;
			uIHTMLText.m_Links = links;
			// The style is chosen by tag name and falls back to the p style; LinkStyle is used for
			// every link button.
			uIHTMLText.Style = UIRender.GetStyle("menu_help_content_" + _TextNode.Name.ToLowerInvariant());
			if (uIHTMLText.Style == null)
			{
				uIHTMLText.Style = UIRender.GetStyle("menu_help_content_p");
			}
			uIHTMLText.LinkStyle = UIRender.GetStyle("menu_help_content_a");
			return uIHTMLText;
		}
		
		/// <summary>
		/// Only the listed entities are replaced, and both guillemet entities become a plain double
		/// quote. Any other entity stays as literal text.
		/// </summary>
		private static string FixHtmlSymbols(string _Str)
		{
			_Str = _Str.Replace("&laquo;", "\"");
			_Str = _Str.Replace("&raquo;", "\"");
			_Str = _Str.Replace("&nbsp;", " ");
			_Str = _Str.Replace("&rsquo;", "'");
			_Str = _Str.Replace("&reg;", "®");
			_Str = _Str.Replace("&copy;", "©");
			_Str = _Str.Replace("&mdash;", "—");
			_Str = _Str.Replace("&ndash;", "–");
			_Str = _Str.Replace("&#8232;", "\n");
			return _Str;
		}
		
		protected override float CalcWidth(float _MaxAvaibleWidth)
		{
			float value = this.Style.CalcWidth(this.m_Content);
			// Right-aligned text takes the full available width, so fragments can be laid out from
			// the right edge.
			if (this.NodeStyle.Align == ALIGN.RIGHT)
			{
				return _MaxAvaibleWidth;
			}
			return Mathf.Min(_MaxAvaibleWidth, value);
		}
		
		protected override float CalcHeight(float _Width)
		{
            // The style height acts as a minimum.
            return Mathf.Max(this.NodeStyle.Height, this.Style.CalcHeight(this.m_Content, _Width, true));
		}
		
		protected override void AdjustWidthForChilds()
		{
		}
		
		protected override void AdjustHeightForChilds()
		{
		}
		
		protected override void UpdateChildNodesPlacementsInternal()
		{
		}
		
		public override void CalcRectForChilds()
		{
			// A copy of the style with wrapping turned off, used to measure and draw single
			// fragments on one line. Wrapping itself uses Style at the node's Width.
			var lineHeightStyle = new UIStyle(this.Style) { WrapStyle = UIStyle.WrapStyles.None };
			List<UIString> lines = new List<UIString>(this.Style.SplitText(new UIString(this.m_Content, null, true, false).CombineSymbols(), this.Width));
			
			if (lines.Count == 0)
            {
                return;
            }
			
			// Holds the last node of the previous line; its yMax gives the next line's y.
			UINode uINode = null;
			int lineStart = 0;
			int nextLink = 0;
			for (int i = 0; i < lines.Count; i++)
			{
				bool rightToLeft = false;
				
				foreach (var hunk in lines[i])
				{
					if (hunk.Direction == CharHunkDirection.RightToLeft)
					{
						rightToLeft = true;
						break;
					}
				}
				
				float fontSize = this.Style.FontSize;
				List<UIString> fragments = new List<UIString>();
				List<int> fragmentLinks = new List<int>();
				int fragmentStart = 0;
				
				// Splits each wrapped line into plain and link fragments. A link that crosses a
				// line break is split, and its remainder continues on the next line.
				while (nextLink < this.m_Links.Count)
				{
					UIHTMLText.Link link = this.m_Links[nextLink];
					// lineStart is the content offset where the current line starts; nextLink is the
					// next unconsumed link.
					if (link.Position >= lineStart + lines[i].Length)
					{
						// A link that starts at or after this line's end belongs to a later line.
						break;
					}
					
					// Cuts the plain text before the link. For a link carried over from the
					// previous line, Math.Max clamps the start to the line start, so this fragment
					// is empty.
					fragments.Add(lines[i].Substring(fragmentStart, Math.Max(link.Position - lineStart, 0) - fragmentStart));
					
					fragmentStart += fragments[fragments.Count - 1].Length;
					
					fragmentLinks.Add(-1);
					
					// For the line "Go to site now" starting at 0 and a link at 6 with length 4,
					// this gives "Go to " and then "site" ending at 10.
					int linkEnd = Math.Min(link.Position + link.Length - lineStart, lines[i].Length);
					fragments.Add(lines[i].Substring(fragmentStart, linkEnd - fragmentStart));
					fragmentLinks.Add(nextLink);
				
					fragmentStart = linkEnd;
					
					// If the link runs past the line's end, nextLink is not advanced, so the next
					// line resumes the same link.
					if (link.Position + link.Length > lineStart + lines[i].Length)
					{
						break;
					}
					
					nextLink++;
				}
				
				// The remaining plain text on the line, which may be empty.
				fragments.Add(lines[i].Substring(fragmentStart, lines[i].Length - fragmentStart));
				fragmentLinks.Add(-1);
					
				lineStart += lines[i].Length;
				// The splitter drops the space or line feed it breaks a line at.
				if (lineStart < this.m_Content.Length && (this.m_Content[lineStart] == ' ' || this.m_Content[lineStart] == '\n'))
				{
					lineStart++;
				}
				
				UINode lastButton = null;
				
				for (int k = 0; k < fragments.Count; k++)
				{
					ALIGN align = this.NodeStyle.Align;
					
					UINode btn;
					
					if (fragmentLinks[k] < 0)
					{
						// Plain fragments are measured on one line, with the font size as their
						// height.
						btn = UIText.Create(this, "content_text", new Rect(0f, 0f, lineHeightStyle.CalcWidth(fragments[k].ToString()), fontSize), fragments[k].ToString(), lineHeightStyle, false, null);
					}
					else
					{
						string hyperLink = this.m_Links[fragmentLinks[k]].HyperLink;
                        btn = UIButton.Create(this, "content_link", UIText.ComputeBounding(new Rect(0f, 0f, lineHeightStyle.CalcWidth(fragments[k].ToString()), fontSize), new UIString[]
						{
							fragments[k]
						}, lineHeightStyle), fragments[k].ToString(), this.LinkStyle, delegate
						{
							// Clicking the button opens the link's href through UrlProcessor.
							UrlProcessor.Open(hyperLink, true);
						}, null);
					}
					
					float width = btn.Rect.width;
					
					// Right alignment forces right-to-left flow for every fragment on the line,
					// because the check comes before any offset is set.
					if (this.NodeStyle.Align == ALIGN.RIGHT)
					{
						rightToLeft = true;
					}
					
					// The first fragment starts at x 0, or at the right edge minus its width when
					// the line is right to left. Later fragments sit next to the previous one.
					// With a right edge at 300 and widths 50 and 40, they land at 250 and 210. The
					// y is the previous line's bottom, or 0 for the first line.
					btn.Offset = new Vector2((!lastButton.IsNULL()) ? ((!rightToLeft) ? lastButton.Rect.xMax : (lastButton.Rect.xMin - width)) : (rightToLeft ? (this.RectInLCS.xMax - width) : 0f), (!uINode.IsNULL()) ? uINode.Rect.yMax : 0f);
					lastButton = btn;
				}
				
				uINode = lastButton;
			}
		}
		
		/// <summary>
		/// Trims blank lines at both ends and collapses runs of blank lines into one; all-blank
		/// input gives null. "\n a\n\n\n b\n" becomes " a\n\n b".
		/// </summary>
		private static string RemoveEmptyLines(string _Str)
		{
			List<string> lines = new List<string>(_Str.Split(new char[]
			{
				'\n'
			}));
			
			while (lines.Count > 0 && UIHTMLText.LineIsEmpty(lines[0]))
			{
				lines.RemoveAt(0);
			}
			
			while (lines.Count > 0 && UIHTMLText.LineIsEmpty(lines[lines.Count - 1]))
			{
				lines.RemoveAt(lines.Count - 1);
			}
			bool collapsed = false;
			
			while (!collapsed)
			{
				collapsed = true;
				// The scan restarts after each removal, and the outer loop ends once a full pass
				// removes nothing.
				for (int i = 0; i < lines.Count - 1; i++)
				{
					if (UIHTMLText.LineIsEmpty(lines[i]) && UIHTMLText.LineIsEmpty(lines[i + 1]))
					{
						lines.RemoveAt(i);
						collapsed = false;
						break;
					}
				}
			}
			if (lines.Count == 0)
			{
				return null;
			}
			return string.Join("\n", lines.ToArray());
		}
		
		/// <summary>
		/// Only spaces, tabs and line feeds count as blank; any other character, including a
		/// carriage return, makes a line non-empty.
		/// </summary>
		private static bool LineIsEmpty(string _Line)
		{
			if (string.IsNullOrEmpty(_Line))
			{
				return true;
			}
			 
			_Line = _Line.Replace("\n", string.Empty);
			_Line = _Line.Replace("\t", string.Empty);
			_Line = _Line.Replace(" ", string.Empty);
			return string.IsNullOrEmpty(_Line);
		}
	}
}
