/*
 * A table category with an ID, a buy-in range and chip denominations. It is built either empty
 * from an ID, or from a TABLE XML node, where a missing CHIPS or BUYIN part raises an exception.
 * Available tells whether the current account can afford the minimum buy-in.
 */
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;

public class Category
{
	public static int INVALID_ID = -1;

	public int ID;
	public Buyin Buyin;
	public double Total;
	public long[] Chips; 

	public bool Available
	{
		get
		{
			// False whenever the buy-in, the account or the account's info is absent.
			return Buyin != null && Account.instance != null && Account.instance.Info != null
				&& Account.instance.Info.RealAmount >= Buyin.MinBuyin;
		}
	}

	public Category()
	{
	}

	public Category(int _CategoryID)
	{
		ID = _CategoryID;
		this.Buyin = new Buyin();
		// One zero-valued chip, with a zero buy-in from the default Buyin.
		Chips = new long[1];
	}

	static long[] ParseAllChips(IEnumerable<XElement> _Chips)
	{
		if(_Chips == null || !_Chips.Any())
		{
			throw new System.Exception("Error in LOGIN response format: Node CHIPS not found");
		}
		List<long> chips = new List<long>();
		foreach(var chip in _Chips)
		{
			long chipVal = chip.GetLongAttr("AMOUNT");
			// Zero amounts are dropped and the rest are sorted ascending, e.g. 500, 0, 100 gives
			// [100, 500].
			if(chipVal != 0)
			{
				chips.Add(chipVal);
			}
		}
		chips.Sort();
		return chips.ToArray();
	}

	static Buyin ParseBuyin(XElement _Buyin)
	{
		if(_Buyin == null)
		{
			throw new System.Exception("Error in LOGIN response format: Node BUYIN not found");
		}
		Buyin buyin = new Buyin();
		buyin.MinBuyin = _Buyin.GetLongAttr("MIN");
		buyin.MaxBuyin = _Buyin.GetLongAttr("MAX");
		return buyin;
	}

	public Category(XElement _Category)
	{
		if(_Category == null)
		{
			throw new System.Exception("Error in XML-response format: Node TABLE not found");
		}
		ID = _Category.GetIntAttr("ID", 0);

		Chips = ParseAllChips(_Category.SelectElements("CHIPS/CHIP"));
		Buyin = ParseBuyin(_Category.SelectSingleElement("BUYIN"));
	}
}
