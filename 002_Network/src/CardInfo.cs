/*
 * An immutable playing card made of a suit and a value, parsed from integer XML attributes and
 * compared by value. It can be cloned singly or as an array. The == and != operators route through
 * Equals, so two separate instances of the same card compare equal.
 */
using System.Xml.Linq;

public class CardInfo : System.ICloneable
{
	public readonly CardSuite	Suite;
	public readonly CardValue	Value;

	public CardInfo()
	{		
	}

	public CardInfo(CardSuite _Suite, CardValue _Value)
	{
		this.Suite = _Suite;
		this.Value = _Value;
	}

	public static CardInfo Parse(XElement _Card)
	{
		// A missing element yields null instead of throwing.
		if(_Card == null)
			return null;

		return new CardInfo(
			(CardSuite)_Card.GetIntAttr("SUITE"),
			(CardValue)_Card.GetIntAttr("VALUE")
			);
	}

	public override bool Equals(object obj)
	{
		if(obj == null) return false;

		CardInfo other = obj as CardInfo;

		if((System.Object)other == null)
			return false;

		return other.Suite == this.Suite && other.Value == this.Value;
	}

	/// <summary>
	/// This hash is based on suit and value, so equal cards hash the same
	/// in dictionaries and sets.
	/// </summary>
	public override int GetHashCode()
	{
		unchecked
		{
			// For example, hashes 2 and 10 give 2 × 31 + 10 = 72; unchecked lets large products
			// wrap.
			return (Suite.GetHashCode() * 31) + Value.GetHashCode();
		}
	}

	public override string ToString()
	{
		return string.Format("{0}{1}", Value, Suite);
	}

	#region ICloneable implementation

	public object Clone()
	{
		return new CardInfo(this.Suite, this.Value);
	}

	public static CardInfo[] Clone(CardInfo[] _Cards)
	{
		CardInfo[] res = null;
		// A null array gives null; otherwise each card is copied into a new array of the same
		// length.
		if(_Cards != null)
		{
			res = new CardInfo[_Cards.Length];
			for(int i = 0; i < _Cards.Length; i++)
			{
				res[i] = (CardInfo)_Cards[i].Clone();
			}
		}
		return res;
	}


	public CardInfo CloneCard()
	{
		return new CardInfo(this.Suite, this.Value);
	}

	#endregion


	public static bool operator == (CardInfo c1, CardInfo c2)
	{
		// Casting to object avoids calling this operator recursively. Two nulls are equal; null
		// and a card are not.
		if ((object)c1 == null)
			return ((object)c2 == null);
		else
			return System.Object.Equals(c1, c2);
	}

	public static bool operator != (CardInfo c1, CardInfo c2)
	{
		if ((object)c1 == null)
			return !((object)c2 == null);
		else
			return !System.Object.Equals(c1, c2);
	}
}
