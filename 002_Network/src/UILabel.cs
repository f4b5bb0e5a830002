/*
 * A UI node that pairs a background image child with a text child, both sized to match the node's
 * own local rect. The static Create builds the object through UITools. The instance Create then
 * sets the rect, makes the label its own focus controller, and creates the image before the text.
 * The property accessors forward to those children and fall back to defaults when a child is
 * absent. State writes to both children but reads the image's state first, and UpdateSizes keeps
 * both children aligned whenever the node's rect changes.
 */
using System.Collections.Generic;
using UnityEngine;

[UIPool.PoolType]
public class UILabel : UINode, IText
{	
	protected UIImage m_Image;
	protected UIText m_Text;
	int? m_MaxLength;
	public static UILabel Create(UINode _Group, string _ID, Rect _Rect, string _Text, UIStyle _Style, bool _UseMetaText = false, int? _MaxLength = null)
	{
		return Create(_Group, _ID, _Rect, _Text, UIStyleStateType.Normal, _Style, _UseMetaText, _MaxLength);
	}

    /// <summary>
    /// The style state reaches only the image; the text child gets the style but is created without
    /// a state argument.
    /// </summary>
    public static UILabel Create(UINode _Group, string _ID, Rect _Rect, string _Text, UIStyleStateType _StyleState, UIStyle _Style, bool _UseMetaText = false, int? _MaxLength = null)
    {
        UILabel node = UITools.CreateObject<UILabel>(_Group, _ID);
        node.Create(_Rect, _Text, _StyleState, _Style, _UseMetaText, _MaxLength);
        return node;
    }

    public virtual Color TextColor
	{
		get {
			return m_Text.IsNotNULL() ? m_Text.Color : Color.white;
		}
		set {
			if (m_Text.IsNotNULL())
			{
				m_Text.Color = value;
			}
		}
	}

	public virtual UIStyle Style
	{
		get
		{
			return m_Image.IsNotNULL () ? m_Image.Style : UIStyle.none;
		}
	}

	public UIString RenderedText
	{
		get { return m_Text.IsNotNULL() ? m_Text.RenderedText : new UIString(); }
		set
		{
			if (m_Text.IsNotNULL ())
			{
				m_Text.RenderedText = value;
			}
		}
	}

	public virtual string Text
	{
		get { return m_Text.IsNotNULL() ? m_Text.Text : string.Empty; }
		set
		{
			if (m_Text.IsNotNULL())
			{
				m_Text.Text = value;
			}
		}
	}

	public Rect Bounding
	{
        get { return m_Text.IsNotNULL() ? m_Text.Bounding : RectInLCS; }
    }

	public UIStyle TextStyle
	{
		get {
			if (m_Text.IsNotNULL())
				return m_Text.TextStyle;
			return m_Image.Style;
		}
	}

    public UIStyleStateType State
    {
        get
        {
            // When both children exist the image state is returned; a mismatch is only logged and
            // left as is.
            if (m_Image.IsNotNULL() && m_Text.IsNotNULL())
            {
                UIStyleStateType img_state = m_Image.State, txt_state = m_Text.State;
                if (img_state != txt_state)
                    Print.LogWarning(string.Format("Image and Text states are not equal ({0} and {1}) in UILabel {2} of style {3}.",
                        img_state, txt_state, name, Style != null ? Style.Name : "null"));
                return img_state;
            }
            if (m_Image.IsNotNULL())
            {
                return m_Image.State;
            }
            if (m_Text.IsNotNULL())
            {
                return m_Text.State;
            }
            return UIStyleStateType.Normal;
        }
        set
        {
            if (m_Image.IsNotNULL())
                m_Image.State = value;
            if (m_Text.IsNotNULL())
                m_Text.State = value;
        }
    }
		
	public List<UIQuad> GetSprites()
	{
		return m_Text.IsNotNULL () ? m_Text.GetSprites () : null;
	}
		
	public void Create(Rect _Rect, string _Text, UIStyleStateType _StyleState, UIStyle _Style, bool _UseMetaText = false, int? _MaxLength = null)
	{
		base.Create(_Rect);
		BecomeFocusController();
        // m_MaxLength has to be stored before CreateText runs, because CreateText reads it when
        // building the text child.
        m_MaxLength = _MaxLength;
        CreateImage(_StyleState, _Style);
        CreateText(_Text, _Style, _UseMetaText);
    }
	
	protected void CreateImage(UIStyleStateType _StyleState, UIStyle _Style)
	{
		// The null checks make CreateImage and CreateText do nothing on a label that already has
		// its children, so a second Create does not duplicate them.
		if (m_Image.IsNULL())
			m_Image = UIImage.Create(this, "image", RectInLCS, _StyleState, false, _Style);
	}
	
	protected void CreateText(string _Text, UIStyle _Style, bool _UseMetaText = false)
	{
		if (m_Text.IsNULL())
			m_Text = UIText.Create(this, "text", RectInLCS, _Text, _Style, _UseMetaText, m_MaxLength);
	}
	
	/// <summary>
	/// Both children receive this node's local rect, origin included, because their Rect is
	/// expressed in this node's space.
	/// </summary>
	override protected void UpdateSizes(Rect _Prev, Rect _New)
	{
		base.UpdateSizes(_Prev, _New);
		if (m_Image.IsNotNULL())
		{
			m_Image.Rect = RectInLCS;
		}
		if (m_Text.IsNotNULL())
		{
			m_Text.Rect = RectInLCS;
		}
	}
}
