using System;
using System.Collections.Generic;
using HtmlAgilityPack;
using UnityEngine;

namespace UIHtml
{
	public class UIHTMLText : UIHTMLNode
	{
		/// <summary>
		/// A link span as a character position and length within the concatenated content string.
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
		
		public static UIHTMLText Create<T>(UINode _Group, HtmlNode _TextNode, DOM _DOM) where T : UIHTMLText
        {
			// Links record their position in the text built so far, so child order must be kept
			// while concatenating.
			string text = string.Empty;
			List<UIHTMLText.Link> list = new List<UIHTMLText.Link>();
			if (_TextNode.ChildNodes != null && _TextNode.ChildNodes.Count > 0)
			{
				foreach (HtmlNode current in _TextNode.ChildNodes)
				{
					string text2 = UIHTMLText.FixHtmlSymbols(current.InnerText);
					
					text2 = UIHTMLText.RemoveEmptyLines(text2) ?? string.Empty;
					if (current.Name == "a")
					{
						list.Add(new UIHTMLText.Link
                        {
							HyperLink = current.GetAttributeValue("href", string.Empty),
							Length = text2.Length,
							Position = text.Length
						});
					}
					text += text2;
				}
			}
			else
			{
				text = UIHTMLText.FixHtmlSymbols(_TextNode.InnerText);
				text = UIHTMLText.RemoveEmptyLines(text);
			}
			// Whitespace-only nodes produce no text element at all; callers must handle null.
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}
			UIHTMLText uIHTMLText = UITools.CreateObject<T>(_Group, "htmltext");
			uIHTMLText.Create(new Rect(0f, 0f, 0f, 0f));
			uIHTMLText.InitDefaultParams(_TextNode, _DOM);
			uIHTMLText.m_Content = text;
			uIHTMLText.m_Links = list;
			uIHTMLText.Style = UIRender.GetStyle("menu_help_content_" + _TextNode.Name.ToLowerInvariant());
			// Unknown tag names fall back to the paragraph style.
			if (uIHTMLText.Style == null)
			{
				uIHTMLText.Style = UIRender.GetStyle("menu_help_content_p");
			}
			uIHTMLText.LinkStyle = UIRender.GetStyle("menu_help_content_a");
			return uIHTMLText;
		}
		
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
			// Converts the line-separator entity into a real newline so it splits into lines.
			_Str = _Str.Replace("&#8232;", "\n");
			return _Str;
		}
		
		protected override float CalcWidth(float _MaxAvaibleWidth)
		{
			float value = this.Style.CalcWidth(this.m_Content);
			// Right-aligned text takes the full width so its lines can be anchored to the right
			// edge.
			if (this.NodeStyle.Align == ALIGN.RIGHT)
			{
				return _MaxAvaibleWidth;
			}
			return Mathf.Min(_MaxAvaibleWidth, value);
		}
		
		protected override float CalcHeight(float _Width)
		{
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
			// Fragments are measured without wrapping, because the text is already split into
			// lines that fit.
			var lineHeightStyle = new UIStyle(this.Style) { WrapStyle = UIStyle.WrapStyles.None };
			List<UIString> list = new List<UIString>(this.Style.SplitText(new UIString(this.m_Content, null, true, false).CombineSymbols(), this.Width));
			
			if (list.Count == 0)
            {
                return;
            }
			
			UINode uINode = null;
			int num = 0;
			int num2 = 0;
			for (int i = 0; i < list.Count; i++)
			{
				bool flag = false;
				
				foreach (var hunk in list[i])
				{
					if (hunk.Direction == CharHunkDirection.RightToLeft)
					{
						flag = true;
						break;
					}
				}
				
				float fontSize = this.Style.FontSize;
				List<UIString> list2 = new List<UIString>();
				List<int> list3 = new List<int>();
				int num3 = 0;
				
				// Splits each wrapped line into plain and link fragments. A link that crosses a
				// line break is split, and its remainder continues on the next line.
				while (num2 < this.m_Links.Count)
				{
					UIHTMLText.Link link = this.m_Links[num2];
					// num is the content offset where the current line starts; num2 is the next
					// unconsumed link.
					if (link.Position >= num + list[i].Length)
					{
						break;
					}
					
					list2.Add(list[i].Substring(num3, Math.Max(link.Position - num, 0) - num3));
					
					num3 += list2[list2.Count - 1].Length;
					
					// -1 marks a plain fragment; any other value indexes m_Links.
					list3.Add(-1);
					
					int linkEnd = Math.Min(link.Position + link.Length - num, list[i].Length);
					list2.Add(list[i].Substring(num3, linkEnd - num3));
					list3.Add(num2);
				
					num3 = linkEnd;
					
					if (link.Position + link.Length > num + list[i].Length)
					{
						break;
					}
					
					num2++;
				}
				
				list2.Add(list[i].Substring(num3, list[i].Length - num3));
				list3.Add(-1);
					
				num += list[i].Length;
				// The splitter drops the space or line feed it breaks a line at.
				if (num < this.m_Content.Length && (this.m_Content[num] == ' ' || this.m_Content[num] == '\n'))
				{
					num++;
				}
				
				UINode lastButton = null;
				
				for (int k = 0; k < list2.Count; k++)
				{
					ALIGN align = this.NodeStyle.Align;
					
					UINode btn;
					
					if (list3[k] < 0)
					{
						btn = UIText.Create(this, "content_text", new Rect(0f, 0f, lineHeightStyle.CalcWidth(list2[k].ToString()), fontSize), list2[k].ToString(), lineHeightStyle, false, null);
					}
					else
					{
						string hyperLink = this.m_Links[list3[k]].HyperLink;
                        btn = UIButton.Create(this, "content_link", UIText.ComputeBounding(new Rect(0f, 0f, lineHeightStyle.CalcWidth(list2[k].ToString()), fontSize), new UIString[]
						{
							list2[k]
						}, lineHeightStyle), list2[k].ToString(), this.LinkStyle, delegate
						{
							// Captured per fragment so each button opens its own link.
							UrlProcessor.Open(hyperLink, true);
						}, null);
					}
					
					float width = btn.Rect.width;
					
					// Right-aligned nodes lay fragments right to left, like right-to-left lines.
					if (this.NodeStyle.Align == ALIGN.RIGHT)
					{
						flag = true;
					}
					
					// X: the first fragment starts at the left edge, or at the right edge for
					// right-to-left; later fragments follow or precede the previous one. Y: the
					// row sits below the previous line's last fragment.
					btn.Offset = new Vector2((!lastButton.IsNULL()) ? ((!flag) ? lastButton.Rect.xMax : (lastButton.Rect.xMin - width)) : (flag ? (this.RectInLCS.xMax - width) : 0f), (!uINode.IsNULL()) ? uINode.Rect.yMax : 0f);
					lastButton = btn;
				}
				
				uINode = lastButton;
			}
		}
		
		/// <summary>
		/// Trims blank lines at both ends and collapses runs of blank lines to one. Returns null
		/// when nothing remains.
		/// </summary>
		private static string RemoveEmptyLines(string _Str)
		{
			List<string> list = new List<string>(_Str.Split(new char[]
			{
				'\n'
			}));
			
			while (list.Count > 0 && UIHTMLText.LineIsEmpty(list[0]))
			{
				list.RemoveAt(0);
			}
			
			while (list.Count > 0 && UIHTMLText.LineIsEmpty(list[list.Count - 1]))
			{
				list.RemoveAt(list.Count - 1);
			}
			bool flag = false;
			
			while (!flag)
			{
				flag = true;
				for (int i = 0; i < list.Count - 1; i++)
				{
					if (UIHTMLText.LineIsEmpty(list[i]) && UIHTMLText.LineIsEmpty(list[i + 1]))
					{
						list.RemoveAt(i);
						flag = false;
						break;
					}
				}
			}
			if (list.Count == 0)
			{
				return null;
			}
			return string.Join("\n", list.ToArray());
		}
		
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
