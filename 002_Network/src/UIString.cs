using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// A text as a list of drawable characters (CharHunk), so surrogate pairs and emoji sequences
/// count as one character when text is measured, wrapped or reordered for right-to-left scripts.
/// </summary>
public class UIString : IEnumerable<CharHunk>
{
	const int ZERO_WIDTH_JOINER = 0x200D;
	const int VARIATION_SELECTOR_16 = 0xFE0F;

	private List<CharHunk> m_Hunks;

	public UIString()
	{
		m_Hunks = new List<CharHunk>();
	}

	public UIString(string _Text) : this(_Text, null, true, false)
	{
	}

	/// <summary>
	/// With _Surrogates a surrogate pair makes one character, otherwise each UTF-16 unit does.
	/// With _Emoji the emoji in the text are queued for its atlas. With _Revert the characters are
	/// stored last to first.
	/// </summary>
	public UIString(string _Text, Emoji _Emoji, bool _Surrogates, bool _Revert)
	{
		m_Hunks = new List<CharHunk>(_Text.Length);
		for (int i = 0; i < _Text.Length; ++i)
		{
			if (_Surrogates && char.IsHighSurrogate(_Text[i]) && i + 1 < _Text.Length)
			{
				m_Hunks.Add(new CharHunk(_Text.Substring(i, 2)));
				++i;
			}
			else
			{
				m_Hunks.Add(new CharHunk(_Text[i].ToString()));
			}
		}
		if (_Revert)
		{
			Revert();
		}
		if (_Emoji != null)
		{
			_Emoji.RequestSymbolsIntexture(this);
		}
	}

	public static UIString CreateWithCapacity(int _Capacity)
	{
		UIString result = new UIString();
		result.m_Hunks.Capacity = _Capacity;
		return result;
	}

	/// <summary>
	/// The closing sign of an opening bracket, or 0 for any other character; e.g. '(' gives ')'.
	/// </summary>
	public static int GetPairedSign(int _Code)
	{
		switch (_Code)
		{
			case '(': return ')';
			case '[': return ']';
			case '{': return '}';
			case '<': return '>';
			case 0x00AB: return 0x00BB;
		}
		return 0;
	}

	public int Length
	{
		get { return m_Hunks.Count; }
	}

	public CharHunk this[int _Index]
	{
		get { return m_Hunks[_Index]; }
	}

	public void Append(CharHunk _Hunk)
	{
		m_Hunks.Add(_Hunk);
	}

	public void Append(UIString _Text)
	{
		m_Hunks.AddRange(_Text.m_Hunks);
	}

	public void Prepend(CharHunk _Hunk)
	{
		m_Hunks.Insert(0, _Hunk);
	}

	public void Prepend(UIString _Text)
	{
		m_Hunks.InsertRange(0, _Text.m_Hunks);
	}

	public void Clear()
	{
		m_Hunks.Clear();
	}

	/// <summary>
	/// Reverses the characters in place and returns this string.
	/// </summary>
	public UIString Revert()
	{
		m_Hunks.Reverse();
		return this;
	}

	public UIString Substring(int _Start, int _Length)
	{
		UIString result = CreateWithCapacity(_Length);
		result.m_Hunks.AddRange(m_Hunks.GetRange(_Start, _Length));
		return result;
	}

	/// <summary>
	/// A copy in which emoji sequences are single characters: a character after a zero width
	/// joiner, the joiner itself, and a variation selector or skin tone modifier join the
	/// character before them.
	/// </summary>
	public UIString CombineSymbols()
	{
		UIString result = CreateWithCapacity(Length);
		bool join = false;
		foreach (CharHunk hunk in m_Hunks)
		{
			int code = hunk.ToInt32();
			bool modifier = code == ZERO_WIDTH_JOINER || code == VARIATION_SELECTOR_16 || (code >= 0x1F3FB && code <= 0x1F3FF);
			if ((join || modifier) && result.Length > 0)
			{
				CharHunk last = result.m_Hunks[result.Length - 1];
				result.m_Hunks[result.Length - 1] = new CharHunk(last.Hunk + hunk.Hunk);
			}
			else
			{
				result.m_Hunks.Add(hunk);
			}
			join = code == ZERO_WIDTH_JOINER;
		}
		return result;
	}

	public IEnumerator<CharHunk> GetEnumerator()
	{
		return m_Hunks.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return m_Hunks.GetEnumerator();
	}

	public override string ToString()
	{
		StringBuilder builder = new StringBuilder();
		foreach (CharHunk hunk in m_Hunks)
		{
			builder.Append(hunk.Hunk);
		}
		return builder.ToString();
	}
}
