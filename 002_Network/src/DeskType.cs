/*
 * Builds a desk type from an XML element: blinds come from the MINBET and MAXBET attributes, the
 * buy-in range and seat count default to 0, and BlindsToString formats the blinds as a dollar
 * pair.
 */
using System.Xml.Linq;

public class DeskType
{
	public long SmallBlind;
	public long BigBlind;
	public Buyin Buyin;
	public int Places;
	
	public static int INVALID_ID = 0;
	
	public DeskType(XElement _DeskType)
	{
		SmallBlind = _DeskType.GetLongAttr("MINBET");
		BigBlind = _DeskType.GetLongAttr("MAXBET");
		Buyin = new Buyin()
		{
			MinBuyin = _DeskType.GetDoubleAttr( "MINAMOUNT", 0),
			MaxBuyin = _DeskType.GetDoubleAttr( "MAXAMOUNT", 0)
		};
		Places = _DeskType.GetIntAttr("PLACES", 0);
	}

	public string BlindsToString()
	{
		return string.Format("${0}/{1}", Utility.CashToCompactString(SmallBlind), Utility.CashToCompactString(BigBlind));
	}
}
