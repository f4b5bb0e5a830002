/*
 * Snapshot of a poker table's live state parsed from a server XML node: seated players, two card
 * lists, dealer seat, table money, whose turn it is and its time, seat layout and reservations.
 * Clone gives an independent copy of the player list and arrays.
 */
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;
using Network;

public class PokerTableState
{
		public List<PokerPlayerInfo> Players;

		public int DealerPlace;

		public CardInfo[] Cards;
		public CardInfo[] PrivateCards;

		public long TableMoney;

		public int Current;

		public int[] SeatPlaces;
		public int MaxAmount;
		public int Time;
		public ulong DeskID;

		public bool GameInProgress;

		public ReservedPlace[] ReservedPlaces;

		/// <summary>
		/// Used only by Clone, which fills every field itself.
		/// </summary>
		private PokerTableState ()
		{

		}

		public PokerTableState (XElement _Node, ulong _DeskID)
		{
				Players = NetUtils.ParseAllPokerPlayers (_Node.SelectElements ("PLAYERS/PLAYER"));
				Cards = NetUtils.ParseAllCards (_Node.SelectElements ("CCARD/CARD"));
				PrivateCards = NetUtils.ParseAllCards (_Node.SelectElements ("CARDS/CARD"));
	
				DealerPlace = _Node.SelectSingleElement ("DEALER").GetIntAttr ("PLACE");
				TableMoney = _Node.SelectSingleElement ("GAMOUNT").GetLongAttr ("VALUE");

				Current = _Node.SelectSingleElement ("CURRENT").GetIntAttr ("WHO");
				Time = _Node.SelectSingleElement ("CURRENT").GetIntAttr ("TIME");

				SeatPlaces = NetUtils.ParseIntArray (_Node.SelectSingleElement ("DESKINFO").GetStrAttr ("SEAT_PLACES"));
				MaxAmount = _Node.SelectSingleElement ("DESKINFO").GetIntAttr ("MAXAMOUNT");		
		
				// True only when LSTATE VALUE is exactly 6; any other value counts as no game in
				// progress.
				GameInProgress = _Node.SelectSingleElement ("LSTATE").GetIntAttr ("VALUE") == 6;

				ReservedPlaces = NetUtils.ParseReceivedPlaces (_Node.SelectElements ("RESERVED/PLAYER"));

				// The desk id comes from the caller, not from the node.
				DeskID = _DeskID;
		}

		public PokerTableState Clone ()
		{
				// Players are copied one by one through PokerPlayerInfo.Clone. The arrays are
				// copied with Array.Clone, which copies elements shallowly. A null card or
				// reservation array stays null.
				return new PokerTableState {
						Players = Players.Select (p => p.Clone ()).ToList (),
						DealerPlace = DealerPlace,
						Cards = Cards != null ? (CardInfo[])Cards.Clone () : null,
						PrivateCards = PrivateCards != null ? (CardInfo[])PrivateCards.Clone () : null,
						TableMoney = TableMoney,
						Current = Current,
						SeatPlaces = (int[])SeatPlaces.Clone (),
						MaxAmount = MaxAmount,
						Time = Time,
						DeskID = DeskID,
						GameInProgress = GameInProgress,
						ReservedPlaces = ReservedPlaces != null ? (ReservedPlace[])ReservedPlaces.Clone () : null,
				};
		}
}
