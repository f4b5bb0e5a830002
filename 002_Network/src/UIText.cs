using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A block of text laid out in the node's local rect by its style: padding, alignment, content
/// offset and wrapping. Each character becomes one quad of a mesh drawn with the style's font.
/// With meta text each quad's MetaData starts with the index of its character in the text, so a
/// text field can find the character under a touch.
/// </summary>
[UIPool.PoolType]
public class UIText : UINode, IText
{
	private string m_Text = string.Empty;
	private UIStyle m_Style = UIStyle.none;
	private UIStyle m_TextStyle = UIStyle.none;
	private UIStyleStateType m_State = UIStyleStateType.Normal;
	private bool m_UseMetaText = false;
	private int? m_MaxLength = null;
	private UIString m_RenderedText = new UIString();
	private List<UIQuad> m_Sprites = new List<UIQuad>();
	private Rect m_Bounding;
	private Color[] m_Colors = null;
	private MeshFilter m_MeshFilter = null;
	private MeshRenderer m_MeshRenderer = null;

	public static UIText Create(UINode _Group, string _ID, Rect _Rect, string _Text, UIStyle _Style, bool _UseMetaText = false, int? _MaxLength = null)
	{
		UIText node = UITools.CreateObject<UIText>(_Group, _ID);
		node.Create(_Rect, _Text, _Style, _UseMetaText, _MaxLength);
		return node;
	}

	public void Create(Rect _Rect, string _Text, UIStyle _Style, bool _UseMetaText = false, int? _MaxLength = null)
	{
		m_Style = _Style ?? UIStyle.none;
		m_UseMetaText = _UseMetaText;
		m_MaxLength = _MaxLength;
		m_Text = _Text ?? string.Empty;
		base.Create(_Rect);
		Rebuild();
	}

	/// <summary>
	/// The text to show; with a maximum length only that many characters are shown.
	/// </summary>
	public string Text
	{
		get { return m_Text; }
		set
		{
			string text = value ?? string.Empty;
			if (m_Text == text)
				return;
			m_Text = text;
			Rebuild();
		}
	}

	/// <summary>
	/// The characters as laid out, line after line. Setting it shows exactly these characters.
	/// </summary>
	public UIString RenderedText
	{
		get { return m_RenderedText; }
		set
		{
			m_Text = value.ToString();
			Rebuild();
		}
	}

	/// <summary>
	/// The state picks the colour mask the font colour is tinted with.
	/// </summary>
	public UIStyleStateType State
	{
		get { return m_State; }
		set
		{
			if (m_State == value)
				return;
			m_State = value;
			UpdateMeshColors();
		}
	}

	/// <summary>
	/// The style the text is drawn with: the node's style, or its fitted copy when the style asks
	/// for the text to fit the rect.
	/// </summary>
	public UIStyle TextStyle
	{
		get { return m_TextStyle; }
	}

	/// <summary>
	/// The rect, in local space, the laid-out text covers.
	/// </summary>
	public Rect Bounding
	{
		get { return m_Bounding; }
	}

	public List<UIQuad> GetSprites()
	{
		return m_Sprites;
	}

	/// <summary>
	/// The rect _Lines cover inside _Rect: the padding is taken off, the block is placed by the
	/// alignment and shifted by the content offset. Its width is the widest line.
	/// </summary>
	public static Rect ComputeBounding(Rect _Rect, UIString[] _Lines, UIStyle _Style)
	{
		Rect inner = _Style.RemovePaddingFromRect(_Rect);
		float width = 0f;
		foreach (UIString line in _Lines)
		{
			width = Mathf.Max(width, _Style.CalcLineWidth(line));
		}
		float height = _Lines.Length * _Style.GetLineHeight();
		return new Rect(UITools.GetHorzOffset(inner, width, _Style.Alignment) + _Style.ContentOffset.x,
			UITools.GetVertOffset(inner, height, _Style.Alignment) + _Style.ContentOffset.y, width, height);
	}

	protected override void DoAwake()
	{
		base.DoAwake();
		HasMeshes = true;
	}

	public override void UpdateColor(Color _ColorParent)
	{
		base.UpdateColor(_ColorParent);
		UpdateMeshColors();
	}

	protected override void UpdateSizes(Rect _Prev, Rect _New)
	{
		base.UpdateSizes(_Prev, _New);
		Rebuild();
	}

	/// <summary>
	/// Lays the text out again: fits the style if asked, wraps the lines to the inner width and
	/// places one quad per character, each line aligned on its own.
	/// </summary>
	private void Rebuild()
	{
		Rect rect = RectInLCS;
		string text = m_Text;
		if (m_MaxLength.HasValue && text.Length > m_MaxLength.Value)
			text = text.Substring(0, m_MaxLength.Value);

		m_TextStyle = m_Style.FitText ? m_Style.GetFitStyle(text, rect.width, rect.height) : m_Style;
		Rect inner = m_TextStyle.RemovePaddingFromRect(rect);
		UIString[] lines = m_TextStyle.SplitText(new UIString(text).CombineSymbols(), inner.width);

		m_RenderedText = UIString.CreateWithCapacity(text.Length);
		m_Sprites = new List<UIQuad>();
		m_Bounding = ComputeBounding(rect, lines, m_TextStyle);

		float lineHeight = m_TextStyle.GetLineHeight();
		float y = m_Bounding.y;
		int index = 0;
		foreach (UIString line in lines)
		{
			float x = UITools.GetHorzOffset(inner, m_TextStyle.CalcLineWidth(line), m_TextStyle.Alignment) + m_TextStyle.ContentOffset.x;
			foreach (CharHunk hunk in line)
			{
				float advance = m_TextStyle.GetAdvance(hunk);
				if (hunk.Hunk != " ")
				{
					m_Sprites.Add(new UIQuad(new Rect(x, y, advance, lineHeight), Vector2.zero, Vector2.zero, Vector2.zero, Vector2.zero, Vector2.zero,
						Color.white, m_UseMetaText ? index.ToString() : null));
				}
				x += advance;
				++index;
			}
			m_RenderedText.Append(line);
			y += lineHeight;
		}
		BuildMesh();
	}

	/// <summary>
	/// The mesh needs the style's font for its material; without a font nothing is drawn.
	/// </summary>
	private void BuildMesh()
	{
		if (m_Sprites.Count == 0 || m_TextStyle.Font == null)
		{
			if (m_MeshFilter != null && m_MeshFilter.sharedMesh != null)
				m_MeshFilter.sharedMesh.Clear();
			return;
		}
		if (m_MeshFilter == null)
			m_MeshFilter = gameObject.AddComponent<MeshFilter>();
		if (m_MeshRenderer == null)
			m_MeshRenderer = gameObject.AddComponent<MeshRenderer>();
		if (m_MeshFilter.sharedMesh == null)
			m_MeshFilter.sharedMesh = new Mesh();
		m_MeshRenderer.sharedMaterial = m_TextStyle.Font.material;

		List<UIMesh.Config> configs = new List<UIMesh.Config>();
		configs.Add(new UIMesh.Config() { Sprites = m_Sprites, Mesh = 0, Color = GetTextColor() });
		UIMesh.Generate(m_MeshFilter.sharedMesh, UIReflectType.None, configs, ref m_Colors);
	}

	private void UpdateMeshColors()
	{
		if (m_MeshFilter == null || m_MeshFilter.sharedMesh == null || m_Colors == null)
			return;
		Color color = GetTextColor();
		for (int i = 0; i < m_Colors.Length; ++i)
		{
			m_Colors[i] = color;
		}
		m_MeshFilter.sharedMesh.colors = m_Colors;
	}

	private Color GetTextColor()
	{
		return GetColorFinal() * m_TextStyle.FontColor * m_TextStyle.GetColorMask(m_State);
	}
}
