/*
 * Holds one poker player's seat, money and betting data. The data is read from a PLAYER element's
 * attributes or copied by Clone. ToString lists the public fields.
 */
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;

public class PokerPlayerInfo : PlayerInfo
{
	public long FreeAmount;
	public int Place;
	public int ShootOutLevel;
	
	public bool Folded;
	
	public PokerDeskSelectionType PokerDesksSelectionType;
	
	public double MoneyLeft;
	
	public double LastBet;

	public double TotalBetAmount;

	public double TableAmount;
	
	public int CardsCount;
	
	public PokerPlayerInfo () : base()
	{
		
	}
	
	/// <summary>
	/// Missing attributes fall back to defaults, notably a shootout level of 3 and 2 cards; the
	/// desk selection type is the raw integer cast to the enum.
	/// </summary>
	public PokerPlayerInfo (XElement _Player) : base(_Player)
	{
		FreeAmount = _Player.GetLongAttr( "FREEAMOUNT" );
		MoneyLeft = _Player.GetDoubleAttr( "D_AMOUNT", 0 );
		LastBet = _Player.GetDoubleAttr( "AMOUNT", 0 );
		Place = _Player.GetIntAttr("D_PLACE",0);
		ShootOutLevel = _Player.GetIntAttr( "SHOOTOUTLEVEL", 3 );
		Folded = _Player.GetBoolAttr( "IS_FOLDED", false );
		PokerDesksSelectionType = (PokerDeskSelectionType) _Player.GetIntAttr("DESK_SELECTION_TYPE", 0);
		TotalBetAmount = _Player.GetDoubleAttr( "T_S_AMOUNT", 0);
		TableAmount = _Player.GetDoubleAttr( "G_S_AMOUNT", 0);
		CardsCount = _Player.GetIntAttr("CARDS_COUNT", 2);
	}
	
	public PokerPlayerInfo Clone()
	{
		// The fields listed here are set first, then CopyFrom runs on the new object with this as
		// its source.
		PokerPlayerInfo _Player = new PokerPlayerInfo()
		{
			ID = ID,
			FreeAmount = FreeAmount,
			Place = Place,
			ShootOutLevel = ShootOutLevel,
			Folded = Folded,
			PokerDesksSelectionType = PokerDesksSelectionType,
			MoneyLeft = MoneyLeft,
			LastBet = LastBet,
			TotalBetAmount = TotalBetAmount,
            CardsCount = CardsCount
		};
		_Player.CopyFrom(this);
		return _Player;
	}
	
	public override string ToString()
	{
		string _Output = base.ToString();
		// Appends one "Name : value" line per public field found by reflection, joined straight
		// onto the base text with no separator.
		_Output += string.Join("\n", new List<System.Reflection.FieldInfo>(typeof(PokerPlayerInfo).GetFields()).Select(f => f.Name + " : " + f.GetValue(this)).ToArray());
		return _Output;
	}
}
