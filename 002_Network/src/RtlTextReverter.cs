/*
 * Reorders each line of mixed-direction text into visual order for right-to-left display. Segments
 * come out in reverse order and right-to-left characters are reversed, while left-to-right runs
 * keep their own order. Process lists a line's bracket pairs with TracePaires. ProcessPiece then
 * walks the characters, recursing into each closed pair so that its contents are reordered as a
 * unit.
 */
using System.Collections.Generic;

public class RtlTextReverter
{
	/// <summary>
	/// Records one bracket-like character: its index in the line, the code expected to close it,
	/// and the closing index, which stays null while the bracket is unmatched.
	/// </summary>
	private class PairedTrace
	{
		public int Open;

		public int? Close;

		public int PairedSign;

		public PairedTrace(int _Place, int _PairedSign)
		{
			Open = _Place;
			PairedSign = _PairedSign;
			Close = null;
		}
	}

	private UIString[] m_Result;

	private bool m_IsFirstRtl;

	public void Process(UIString[] _Lines)
	{
		m_Result = new UIString[_Lines.Length];
		for (int i = 0; i < _Lines.Length; i++)
		{
			m_Result[i] = ProcessPiece(_Lines[i], TracePaires(_Lines[i]), 0, _Lines[i]);
		}
	}

	public UIString[] GetResult()
	{
		return m_Result;
	}

	/// <summary>
	/// Keeps a pointer to the innermost open trace. A character equal to that trace's expected
	/// closer closes it, and the pointer then steps back past traces that are already closed. Any
	/// other paired-direction character, an unmatched closer included, becomes a new trace, so
	/// traces are ordered by their opening index.
	/// </summary>
	private LinkedList<PairedTrace> TracePaires(UIString _Text)
	{
		LinkedList<PairedTrace> linkedList = new LinkedList<PairedTrace>();
		LinkedListNode<PairedTrace> linkedListNode = null;
		for (int i = 0; i < _Text.Length; i++)
		{
			CharHunk charHunk = _Text[i];
			if (linkedListNode != null && linkedListNode.Value.PairedSign == charHunk.ToInt32())
			{
				linkedListNode.Value.Close = i;
				linkedListNode = linkedListNode.Previous;
				while (linkedListNode != null && linkedListNode.Value.Close.HasValue)
				{
					linkedListNode = linkedListNode.Previous;
				}
			}
			else if (charHunk.Direction == CharHunkDirection.Paired)
			{
				linkedListNode = linkedList.AddLast(new PairedTrace(i, UIString.GetPairedSign(charHunk.ToInt32())));
			}
		}
		return linkedList;
	}

	private UIString ProcessPiece(UIString _Piece, LinkedList<PairedTrace> _Paires, int offset = 0, UIString _Original = null)
	{
		m_IsFirstRtl = false;
		foreach (CharHunk item in _Piece)
		{
			CharHunkDirection direction = item.Direction;
			if (direction == CharHunkDirection.RightToLeft)
			{
				m_IsFirstRtl = true;
				break;
			}
			if (direction == 0)
			{
				break;
			}
		}
		// This is copied to a local because the recursive calls below overwrite m_IsFirstRtl, and
		// it decides where trailing neutrals go at the end.
		bool isFirstRtl = m_IsFirstRtl;
		// result is built by prepending finished segments, so it ends up reversed; ltrRun collects
		// left-to-right text in forward order; neutrals waits until the next strong character
		// decides its side. For "ab CD ef" with CD right-to-left, the output is "ef DC ab".
		UIString ltrRun = UIString.CreateWithCapacity(_Piece.Length);
		UIString result = UIString.CreateWithCapacity(_Piece.Length);
		UIString neutrals = UIString.CreateWithCapacity(_Piece.Length);
		bool inRtlRun = false;
		bool hasNeutrals = false;
		LinkedListNode<PairedTrace> linkedListNode = _Paires.First;
		for (int i = 0; i < _Piece.Length; i++)
		{
			CharHunk charHunk = _Piece[i];
			switch (charHunk.Direction)
			{
			case CharHunkDirection.Neutral:
				neutrals.Append(charHunk);
				hasNeutrals = true;
				break;
			case CharHunkDirection.Paired:
				// Only the next traced pair, compared by its index in the whole line, starts a
				// nested run; other brackets and unmatched ones are treated as neutrals.
				if (linkedListNode == null || linkedListNode.Value.Open != i + offset)
				{
					neutrals.Append(charHunk);
					hasNeutrals = true;
					break;
				}
				if (!linkedListNode.Value.Close.HasValue)
				{
					neutrals.Append(charHunk);
					hasNeutrals = true;
					break;
				}
				PairedTrace value = linkedListNode.Value;
				linkedListNode = linkedListNode.Next;
				// The trace is removed before recursing so that the inner call sees its nested
				// pairs first. The list is reread afterwards because that call removes those pairs
				// too.
				_Paires.RemoveFirst();
				UIString pairedRun = ProcessPiece(_Original.Substring(value.Open + 1, value.Close.Value - value.Open - 1), _Paires, value.Open + 1, _Original);
				linkedListNode = _Paires.First;
				pairedRun.Prepend(_Original[value.Open]);
				pairedRun.Append(_Original[value.Close.Value]);
				// For a pair at indices 3 and 7 the run holds 5 characters, so i moves to 7 and
				// the loop continues at 8.
				i += pairedRun.Length - 1;
				if (inRtlRun)
				{
					if (hasNeutrals)
					{
						result.Prepend(neutrals.Revert());
					}
					result.Prepend(pairedRun);
				}
				else
				{
					if (hasNeutrals)
					{
						ltrRun.Append(neutrals);
					}
					ltrRun.Append(pairedRun);
				}
				if (hasNeutrals)
				{
					neutrals.Clear();
					hasNeutrals = false;
				}
				break;
			case CharHunkDirection.LeftToRight:
				if (hasNeutrals)
				{
					if (!inRtlRun)
					{
						ltrRun.Append(neutrals);
					}
					else
					{
						result.Prepend(neutrals.Revert());
					}
					neutrals.Clear();
					hasNeutrals = false;
				}
				inRtlRun = false;
				ltrRun.Append(charHunk);
				break;
			case CharHunkDirection.RightToLeft:
				if (!inRtlRun)
				{
					if (hasNeutrals)
					{
						ltrRun.Prepend(neutrals.Revert());
					}
					result.Prepend(ltrRun);
					ltrRun.Clear();
					if (hasNeutrals)
					{
						neutrals.Clear();
					}
					hasNeutrals = false;
				}
				else if (hasNeutrals)
				{
					result.Prepend(neutrals.Revert());
					neutrals.Clear();
					hasNeutrals = false;
				}
				inRtlRun = true;
				result.Prepend(charHunk);
				break;
			default:
				Print.LogError("Undefined text direction: " + charHunk.Hunk);
				break;
			}
		}
		// Leftover neutrals join an open right-to-left run. Otherwise they go before the last
		// left-to-right run when the piece's first strong character is right-to-left, and after it
		// when it is not.
		if (hasNeutrals && inRtlRun)
		{
			result.Prepend(neutrals.Revert());
		}
		else if (hasNeutrals && isFirstRtl)
		{
			ltrRun.Prepend(neutrals.Revert());
			result.Prepend(ltrRun);
		}
		else if (hasNeutrals)
		{
			ltrRun.Append(neutrals);
			result.Prepend(ltrRun);
		}
		else
		{
			result.Prepend(ltrRun);
		}
		return result;
	}
}
