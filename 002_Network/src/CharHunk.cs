using System;

/// <summary>
/// One character as drawn: a single UTF-16 unit, a surrogate pair, or an emoji sequence joined
/// by CombineSymbols. Two hunks are equal when their text is.
/// </summary>
public class CharHunk
{
	public string Hunk = string.Empty;

	public CharHunk()
	{
	}

	public CharHunk(string _Hunk)
	{
		Hunk = _Hunk;
	}

	/// <summary>
	/// The first code point of the hunk.
	/// </summary>
	public int ToInt32()
	{
		if (string.IsNullOrEmpty(Hunk))
			return 0;
		return char.ConvertToUtf32(Hunk, 0);
	}

	/// <summary>
	/// Pictographs, symbols and dingbats, or any hunk of more than one code point (a joined
	/// sequence).
	/// </summary>
	public bool IsEmoji
	{
		get
		{
			int code = ToInt32();
			return code >= 0x1F000 || (code >= 0x2600 && code <= 0x27BF) || CodePoints().Length > 1;
		}
	}

	/// <summary>
	/// The emoji image name: the code points in lower-case hex joined by '-', e.g. "1f600".
	/// </summary>
	public string EmojiStyle
	{
		get
		{
			int[] codes = CodePoints();
			string[] parts = new string[codes.Length];
			for (int i = 0; i < codes.Length; ++i)
			{
				parts[i] = codes[i].ToString("x");
			}
			return string.Join("-", parts);
		}
	}

	/// <summary>
	/// Right-to-left for Hebrew and Arabic scripts, Paired for brackets, Neutral for spaces,
	/// punctuation and symbols, left-to-right otherwise (letters and digits).
	/// </summary>
	public CharHunkDirection Direction
	{
		get
		{
			int code = ToInt32();
			if ((code >= 0x0590 && code <= 0x08FF) || (code >= 0xFB1D && code <= 0xFDFF) || (code >= 0xFE70 && code <= 0xFEFF))
				return CharHunkDirection.RightToLeft;
			if (UIString.GetPairedSign(code) != 0)
				return CharHunkDirection.Paired;
			if (code < 0x10000 && !IsEmoji)
			{
				char c = (char)code;
				if (char.IsWhiteSpace(c) || char.IsPunctuation(c) || char.IsSymbol(c))
					return CharHunkDirection.Neutral;
			}
			return CharHunkDirection.LeftToRight;
		}
	}

	private int[] CodePoints()
	{
		int count = 0;
		int[] codes = new int[Hunk.Length];
		for (int i = 0; i < Hunk.Length; ++i)
		{
			codes[count++] = char.ConvertToUtf32(Hunk, i);
			if (char.IsHighSurrogate(Hunk[i]))
				++i;
		}
		Array.Resize(ref codes, count);
		return codes;
	}

	public override bool Equals(object _Other)
	{
		CharHunk other = _Other as CharHunk;
		return other != null && other.Hunk == Hunk;
	}

	public override int GetHashCode()
	{
		return Hunk.GetHashCode();
	}

	public override string ToString()
	{
		return Hunk;
	}
}
