using System.Collections.Generic;

public class RtlTextReverter
{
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

	/// <summary>
	/// Each line is reordered on its own; read the output through GetResult.
	/// </summary>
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

	private LinkedList<PairedTrace> TracePaires(UIString _Text)
	{
		LinkedList<PairedTrace> linkedList = new LinkedList<PairedTrace>();
		LinkedListNode<PairedTrace> linkedListNode = null;
		for (int i = 0; i < _Text.Length; i++)
		{
			CharHunk charHunk = _Text[i];
			// A character closing the innermost open pair pops back to the enclosing pair; openers
			// are kept in document order for ProcessPiece.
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
				// Any right-to-left glyph ahead of the first strong left-to-right one marks the
				// line as right-to-left; a zero direction stops the scan undecided.
				m_IsFirstRtl = true;
				break;
			}
			if (direction == 0)
			{
				break;
			}
		}
		bool isFirstRtl = m_IsFirstRtl;
		UIString uIString = UIString.CreateWithCapacity(_Piece.Length);
		UIString uIString2 = UIString.CreateWithCapacity(_Piece.Length);
		UIString uIString3 = UIString.CreateWithCapacity(_Piece.Length);
		bool flag = false;
		bool flag2 = false;
		LinkedListNode<PairedTrace> linkedListNode = _Paires.First;
		for (int i = 0; i < _Piece.Length; i++)
		{
			CharHunk charHunk = _Piece[i];
			switch (charHunk.Direction)
			{
			case CharHunkDirection.Neutral:
				uIString3.Append(charHunk);
				flag2 = true;
				break;
			case CharHunkDirection.Paired:
				// Only a bracket recorded by TracePaires at this absolute position opens a nested
				// run; stray or unclosed brackets are treated as neutral text.
				if (linkedListNode == null || linkedListNode.Value.Open != i + offset)
				{
					uIString3.Append(charHunk);
					flag2 = true;
					break;
				}
				if (!linkedListNode.Value.Close.HasValue)
				{
					uIString3.Append(charHunk);
					flag2 = true;
					break;
				}
				PairedTrace value = linkedListNode.Value;
				linkedListNode = linkedListNode.Next;
				_Paires.RemoveFirst();
				// The bracket contents are reordered recursively, with offset mapping substring
				// indices back to the original line so the pair list still matches.
				UIString uIString4 = ProcessPiece(_Original.Substring(value.Open + 1, value.Close.Value - value.Open - 1), _Paires, value.Open + 1, _Original);
				linkedListNode = _Paires.First;
				uIString4.Prepend(_Original[value.Open]);
				uIString4.Append(_Original[value.Close.Value]);
				// Skips past the whole bracketed run; its length is the inner text plus both
				// brackets, so the loop lands on the closing bracket and its increment moves past
				// it.
				i += uIString4.Length - 1;
				if (flag)
				{
					if (flag2)
					{
						uIString2.Prepend(uIString3.Revert());
					}
					uIString2.Prepend(uIString4);
				}
				else
				{
					if (flag2)
					{
						uIString.Append(uIString3);
					}
					uIString.Append(uIString4);
				}
				if (flag2)
				{
					uIString3.Clear();
					flag2 = false;
				}
				break;
			case CharHunkDirection.LeftToRight:
				if (flag2)
				{
					if (!flag)
					{
						uIString.Append(uIString3);
					}
					else
					{
						uIString2.Prepend(uIString3.Revert());
					}
					uIString3.Clear();
					flag2 = false;
				}
				flag = false;
				uIString.Append(charHunk);
				break;
			case CharHunkDirection.RightToLeft:
				if (!flag)
				{
					if (flag2)
					{
						uIString.Prepend(uIString3.Revert());
					}
					// Entering a right-to-left run moves the pending left-to-right text to the
					// front of the result, so glyphs later in this run come before it.
					uIString2.Prepend(uIString);
					uIString.Clear();
					if (flag2)
					{
						uIString3.Clear();
					}
					flag2 = false;
				}
				else if (flag2)
				{
					uIString2.Prepend(uIString3.Revert());
					uIString3.Clear();
					flag2 = false;
				}
				flag = true;
				uIString2.Prepend(charHunk);
				break;
			default:
				Print.LogError("Undefined text direction: " + charHunk.Hunk);
				break;
			}
		}
		// Trailing neutrals take the direction of the run they end, or of the line when it started
		// right-to-left.
		if (flag2 && flag)
		{
			uIString2.Prepend(uIString3.Revert());
		}
		else if (flag2 && isFirstRtl)
		{
			uIString.Prepend(uIString3.Revert());
			uIString2.Prepend(uIString);
		}
		else if (flag2)
		{
			uIString.Append(uIString3);
			uIString2.Prepend(uIString);
		}
		else
		{
			uIString2.Prepend(uIString);
		}
		return uIString2;
	}
}
