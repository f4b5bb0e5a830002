/*
 * Reads the layout attributes of one HTML node into a size, an alignment and a colour. width and
 * height accept either a percentage of the DOM's Rect or a plain number with an optional "px"
 * suffix, and a value that does not parse becomes 0. valign defaults to center, and align defaults
 * from the DOM's own alignment.
 */
using System;
using HtmlAgilityPack;
using UnityEngine;
using System.Globalization;

namespace UIHtml
{
	public class UIHTMLStyle
	{
		public UIHTMLStyle(HtmlNode _Node, DOM _DOM)
		{
			string attributeValue = _Node.GetAttributeValue("width", "0");
			
			// "50%" against a DOM 800 wide gives 400; "120px" gives 120.
			if (attributeValue.Contains("%"))
			{
				attributeValue = attributeValue.Replace("%", string.Empty);
				float floatValue = this.GetFloatValue(attributeValue, 0f);
				this.Width = floatValue / 100f * _DOM.Rect.width;
			}
			else
			{
				attributeValue = attributeValue.Replace("px", string.Empty);
				this.Width = this.GetFloatValue(attributeValue, 0f);
			}
			
            // Same parsing as width, with percentages taken of the DOM's height.
            string attributeValue2 = _Node.GetAttributeValue("height", "0");
			
			if (attributeValue2.Contains("%"))
			{
				attributeValue2 = attributeValue2.Replace("%", string.Empty);
				float floatValue2 = this.GetFloatValue(attributeValue2, 0f);
				this.Height = floatValue2 / 100f * _DOM.Rect.height;
			}
			else
			{
				attributeValue2 = attributeValue2.Replace("px", string.Empty);
				this.Height = this.GetFloatValue(attributeValue2, 0f);
			}
			
			// A value other than bottom, top or center leaves VAlign at the enum's default value.
			string attributeValue3 = _Node.GetAttributeValue("valign", "center");
			if (attributeValue3.ToLowerInvariant() == "bottom")
			{
				this.VAlign = VALIGN.BOTTOM;
			}
			if (attributeValue3.ToLowerInvariant() == "top")
			{
				this.VAlign = VALIGN.TOP;
			}
			if (attributeValue3.ToLowerInvariant() == "center")
			{
				this.VAlign = VALIGN.CENTER;
			}
			
			// When the attribute is absent, a DOM aligned LEFT gives "left" and any other DOM
			// alignment gives "right".
			string attributeValue4 = _Node.GetAttributeValue("align", _DOM.Align == ALIGN.LEFT ? "left" : "right");
			if (attributeValue4.ToLowerInvariant() == "center")
			{
				this.Align = ALIGN.CENTER;
			}
			if (attributeValue4.ToLowerInvariant() == "right")
			{
				this.Align = ALIGN.RIGHT;
			}
			if (attributeValue4.ToLowerInvariant() == "left")
			{
				this.Align = ALIGN.LEFT;
			}
			
            // The colour string is converted by Utility.Str2Color; the given literal is used when
            // the node has no color attribute.
            this.Color = Utility.Str2Color(_Node.GetAttributeValue("color", "#FFFFFFFF"));
        }
        
		public ALIGN Align { get; set; }
		
		public VALIGN VAlign { get; set; }
		
		public float Width { get; private set; }
		
		public float Height { get; private set; }
		
		public Color Color { get; set; }
		
		/// <summary>
		/// The invariant culture makes "1.5" parse the same under any locale. NumberStyles.Any also
		/// accepts signs, thousands separators and currency symbols. A failed parse returns
		/// _Default.
		/// </summary>
		private float GetFloatValue(string _Src, float _Default)
		{
			try
			{
				float result;
				return float.TryParse(_Src, NumberStyles.Any, CultureInfo.InvariantCulture, out result) ? result : _Default;
			}
			catch (Exception)
			{
			}
			return _Default;
		}
	}
}
