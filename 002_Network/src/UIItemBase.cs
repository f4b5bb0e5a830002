/*
 * Base layout for a shop item dialog: a title, a framed item icon, and, when the item has a
 * description, a second frame holding either plain text or a two-column table. Create stores the
 * item before any layout, because HasDescription and the rect properties read m_Item. A
 * description containing '|' is parsed into key/value rows by ParseToTableIfNeeded; otherwise it
 * is shown as centred text. Subclasses call Create and then add their own buttons below.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public abstract class UIItemBase : UINode
{
    public const float FRAME_SIZE = 165f;
    public const float IMAGE_SIZE = 92f;
    public const float TITLE_HEIGHT = 45f;

    /// <summary>
    /// Rows parsed from the description, or null when it holds no '|' and is shown as plain text.
    /// </summary>
    protected KeyValuePair<string, string>[] m_GiftDesc;
    protected ShopItem m_Item;

    protected bool HasDescription { get { return !string.IsNullOrEmpty(m_Item.Descr); } }
    /// <summary>
    /// With a description, the icon frame sits at the left (x = 25); without one it is centred, for
    /// example (360 - 165) / 2 = 97.5.
    /// </summary>
    protected Rect InnerFrameRect { get { return new Rect(HasDescription ? 25f : (RectInLCS.width - FRAME_SIZE) * .5f, 55f, FRAME_SIZE, FRAME_SIZE); } }
    /// <summary>
    /// Insets the 92-pixel image by 36 on each side, which fills the 165-pixel frame to within one
    /// pixel.
    /// </summary>
    protected Rect ImageRect { get { return new Rect(InnerFrameRect.x + 36f, InnerFrameRect.y + 36f, IMAGE_SIZE, IMAGE_SIZE); } }

    public void Create(Rect _Rect, ShopItem _Item, float _MinWidth = 0, float _MinHeight = 0)
    {
        base.Create(_Rect);

        m_Item = _Item;
        ParseToTableIfNeeded(_Item.Descr);
        // The size is at least 600 by 312 with a description and 360 by 312 without, or the
        // caller's minimums if those are larger.
        RectInLCS = new Rect(0f, 0f, Mathf.Max(HasDescription ? 600 : 360, _MinWidth), Mathf.Max(312f, _MinHeight));
        
        UIText.Create(this, "title", new Rect(0f, 0f, RectInLCS.width, TITLE_HEIGHT), m_Item.Name,
            UIRender.GetStyle("dialog_title"));
            
        UIUtils.CreateInnerFrame(this, InnerFrameRect, (_Area) =>
        {
            UIWebImage.Create(this, "image", ImageRect, AtlasManager.instance.PrefetchStoreItemIcon(m_Item.Icon), false, true, UIScaleMode.ScaleToFit, UIReflectType.None);
        });

        if (HasDescription)
        {
            // Starts at x = 200 and spans the width left after the icon frame and margins.
            UIUtils.CreateInnerFrame(this, new Rect(200, 55f, RectInLCS.width - 50f - FRAME_SIZE - 10f, FRAME_SIZE), (_Area) =>
            {
                if (m_GiftDesc == null)
                    CreateItemDescr(_Area);
                else
                    CreateItemTable(_Area);
            });
        }
    }

    void ParseToTableIfNeeded(string _Desc)
    {
        const char PAIR_SPLIT = '|';
        const char KEYVALUE_SPLIT = ':';

        // Only a '|' marks a table; colons alone leave the description as plain text.
        bool isTable = _Desc.Contains("" + PAIR_SPLIT);
        if (!isTable)
        {
            m_GiftDesc = null;
            return;
        }

        string[] defs = _Desc.Split(new char[] { PAIR_SPLIT });
        List<KeyValuePair<string, string>> table = new List<KeyValuePair<string, string>>(defs.Length);
        foreach (var def in defs)
        {
            int splitIndex = def.IndexOf(KEYVALUE_SPLIT);
            if (splitIndex > 0)
            {
                // The key keeps its colon and the value gets a leading space; for example, "Speed:
                // 5" gives key "Speed:" and value " 5".
                string key = def.Substring(0, splitIndex + 1).Trim();
                string value = def.Substring(splitIndex + 1, def.Length - splitIndex - 1).Trim();
                table.Add(new KeyValuePair<string, string>(key, " " + value));
            }
            else
            {
                // A piece with no colon, or one that starts with a colon, becomes a key with an
                // empty value.
                table.Add(new KeyValuePair<string, string>(def, string.Empty));
            }
        }
        m_GiftDesc = table.ToArray();
    }

    void CreateItemDescr(Rect _Rect)
    {
        UIStyle descrStyle = UIRender.GetStyle("show_buy_window_gift_label");
        float descLineHeight = descrStyle.CalcHeight(m_Item.Descr, _Rect.width);

        UIText.Create(this, "descr", new Rect(_Rect.x, _Rect.y + (_Rect.height - descLineHeight) * .5f, _Rect.width, descLineHeight), m_Item.Descr, descrStyle);
    }

    void CreateItemTable(Rect _Rect)
    {
        UIStyle titleStyle = UIRender.GetStyle("show_buy_window_gift_label_title");
        UIStyle valueStyle = UIRender.GetStyle("show_buy_window_gift_label_value");

        float columnWidth = 0f, columnWidthValue = 0f;
        foreach (var item in m_GiftDesc)
        {
            Vector2 titleSize = titleStyle.CalcSize(item.Key, 0f);
            Vector2 valueSize = valueStyle.CalcSize(item.Value, 0f);
            columnWidth = Mathf.Max(columnWidth, titleSize.x);
            columnWidthValue = Mathf.Max(columnWidthValue, valueSize.x);
        }

        float fullWidth = _Rect.width - 20;
        float sumOfColumns = columnWidth + columnWidthValue;
        // When both columns don't fit, they shrink in proportion; for example, 300 + 200 in a
        // width of 400 becomes 240 and 160.
        if (sumOfColumns > fullWidth)
        {
            float titleToValueSize = columnWidth / sumOfColumns;
            columnWidth = fullWidth * titleToValueSize;
            columnWidthValue = fullWidth * (1f-titleToValueSize);
            sumOfColumns = fullWidth;
        }

        // Every row uses the smallest height measured over all keys and values.
        float lineHeight = float.MaxValue;
        foreach (var item in m_GiftDesc)
        {
            float heightKey = titleStyle.CalcHeight(item.Key, columnWidth);
            float heightValue = valueStyle.CalcHeight(item.Value, columnWidthValue);
            lineHeight = Mathf.Min(heightKey, heightValue, lineHeight);
        }

        float xStart = _Rect.x + (_Rect.width - sumOfColumns) * .5f;
        // Centres the block of rows vertically in the frame, just as xStart centres it
        // horizontally.
        float yStart = _Rect.y + (_Rect.height - (lineHeight * m_GiftDesc.Length)) * .5f;

        int column = 0;
        foreach (var item in m_GiftDesc)
        {
            UIText.Create(this, String.Format(".title_{0}", column), new Rect(xStart, yStart, columnWidth, lineHeight), item.Key, titleStyle);
            UIText.Create(this, String.Format(".label_{0}", column), new Rect(xStart + columnWidth, yStart, columnWidthValue, lineHeight), item.Value, valueStyle);
            yStart += lineHeight;
            column++;
        }
    }
}
