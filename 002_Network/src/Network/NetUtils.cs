/*
 * Turns XML server notifications and responses into client model objects and deferred actions.
 * ProcessDesk and ParseEvent (with ParseTransaction) read one notification, build its event args
 * right away, and return a closure that later queues the args on EventBuffer or passes them to an
 * EventSink method; ProcessEvent runs that closure at once. ParseEvent answers an unrecognised
 * event type by logging it and sending a DeleteUserEvent for its ID, while ParseTransaction only
 * logs. The other Parse* helpers map element sequences to arrays or lists, some sorted, and they
 * differ on null input: some throw, some return null and some return an empty result. No state is
 * kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Network.Packets;
using UnityEngine;

namespace Network
{
	public class NetUtils
	{
		/// <summary>
		/// Reads the children of R/P in document order and returns an action for the first child
		/// named gift, chat or event (compared case-insensitively); children with other names are
		/// skipped. An event child whose game is not blackjack returns null at once, so later
		/// children are never looked at. If no child matches, the result is null.
		/// </summary>
		public static Action ProcessDesk(long _Time, XContainer _Node)
		{
			IEnumerable<XElement> enumerable = _Node.SelectSingleElement("R/P").Elements();
			if (enumerable == null || !enumerable.Any<XElement>())
			{
				throw new Exception("Error in desk notification format: Cant any child nodes");
			}
			foreach (XElement xElement in enumerable)
			{
				switch (xElement.Name.LocalName.ToLowerInvariant())
				{
				case "gift":
					{
						// DESKID comes from the R/R element while TYPEID, FROM and TO come from
						// the gift child. The args are built here, so a malformed attribute fails
						// during parsing rather than when the returned action runs.
						GameGiftReceivedEventArgs args = new GameGiftReceivedEventArgs(_Node.SelectSingleElement("R/R").GetULongAttr("DESKID"), xElement.GetStrAttr("TYPEID"), xElement.GetULongAttr("FROM"), xElement.GetULongAttr("TO"));
						// The closure captures the finished args; nothing is queued until the
						// caller invokes the action.
						return delegate
						{
							EventBuffer.Enqueue(args);
						};
					}
				case "chat":
					{
						XElement xElement3 = xElement.Element("MESSAGE");
						if (xElement3 == null)
						{
							throw new Exception("Error in desk notification format: Cant find MESSAGE node in CHAT");
						}
						// TEXT is URL-unescaped before storing, AVATAR falls back to an empty
						// string and TIME falls back to the current local time.
						ChatMessageEventArgs args = new ChatMessageEventArgs(_Node.SelectSingleElement("R/R").GetULongAttr("DESKID"), new ChatText
						{
							Text = WWW.UnEscapeURL(xElement3.GetStrAttr("TEXT")),
							Nick = xElement3.GetStrAttr("NICK"),
							Avatar = xElement3.GetStrAttr("AVATAR", string.Empty),
							PlayerID = xElement3.GetULongAttr("PID"),
							Date = xElement3.GetDateTimeAttr("TIME", DateTime.Now)
						});
						return delegate
						{
							EventBuffer.Enqueue(args);
						};
					}
				case "event":
					{
						XElement xElement2 = _Node.SelectSingleElement("R/R");
						// GID is read with a fallback of 2 and cast to GameID; any value other
						// than BLACKJACK ends the method with null.
						GameID gameID = (GameID)xElement2.GetULongAttr("GID", 2uL);
						if (gameID != GameID.BLACKJACK)
						{
							return null;
						}
						ulong deskID = xElement2.GetULongAttr("DESKID");
						// The desk ID and the event child go to BlackjackNetUtils.Parse, and its
						// action is returned unchanged.
						return BlackjackNetUtils.Parse(deskID, xElement);
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Returns true only when ParseEvent produced an action and it ran. A false result can
		/// still have a side effect, because ParseEvent sends a DeleteUserEvent for unknown types.
		/// Parsing exceptions are not caught here.
		/// </summary>
		public static bool ProcessEvent(bool _Offline, XElement _Event)
		{
			Action action = NetUtils.ParseEvent(_Offline, _Event);
			bool result;
			if (action != null)
			{
				action();
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		/// <summary>
		/// ID, DATE and TYPE are read before dispatch, and TYPE is lowercased so matching ignores
		/// case. The offline flag and the date are copied into every args object built here.
		/// </summary>
		public static Action ParseEvent(bool _Offline, XElement _Event)
		{
			if (_Event == null)
			{
				throw new Exception("Error in event notification format: Cant find 'EVENT' node");
			}
			ulong eventID = _Event.GetULongAttr("ID");
			DateTime date = _Event.GetDateTimeAttr("DATE", DateTime.Now);
			string type = _Event.GetStrAttr("TYPE");
			switch (type.ToLowerInvariant())
			{
			case "addbuddy":
				{
					Action result;
					// The PLAYER child is parsed with GameID.INVALID, so no game-specific player
					// data is requested.
					FriendshipRequestEventArgs args = new FriendshipRequestEventArgs(_Offline, date, eventID, PlayerInfo.Parse(_Event.SelectSingleElement("PLAYER"), GameID.INVALID));
					result = delegate
					{
						EventSink.InvokeFriendshipRequest(args);
					};
					return result;
				}
			case "acceptedasbuddy":
				{
					Action result;
					AcceptedAsBuddyEventArgs args = new AcceptedAsBuddyEventArgs(_Offline, date, eventID, _Event.GetBoolAttr("SOCIAL", false), PlayerInfo.Parse(_Event.SelectSingleElement("PLAYER"), GameID.INVALID));
					result = delegate
					{
						EventSink.InvokeAcceptedAsBuddy(args);
					};
					return result;
				}
			case "transaction":
				// Transactions go to ParseTransaction, which returns null for an unknown
				// transaction type without sending a DeleteUserEvent.
				return NetUtils.ParseTransaction(_Offline, eventID, _Event);
			case "message":
				{
					Action result;
					// ParseMessage throws when the MSG child is missing, so a message event
					// without it fails here instead of returning null.
					MessageReceiveEventArgs args = new MessageReceiveEventArgs(_Offline, eventID, NetUtils.ParseMessage(_Event.SelectSingleElement("MSG")));
					result = delegate
					{
						EventSink.InvokeMessageReceive(args);
					};
					return result;
				}
			}
			// Only event types not matched above reach this point. The event ID is passed to a
			// DeleteUserEvent along with two null arguments.
			Print.LogError("Unknown event notification type: " + type);
			GameClient.instance.Send(new DeleteUserEvent(eventID, null, null));
			return null;
		}
		/// <summary>
		/// TRANSACTION_REASON is checked first and REASON second. If neither exists, or the value
		/// does not parse, the result is PURCHASE. Enum.Parse ignores case here and also accepts a
		/// numeric string, which is cast even when no named member has that value.
		/// </summary>
		public static TranscationReason ParseTransactionReason(XElement _Node)
		{
			XAttribute xAttribute = _Node.Attribute("TRANSACTION_REASON");
			if (xAttribute == null)
			{
				xAttribute = _Node.Attribute("REASON");
			}
			TranscationReason result;
			if (xAttribute == null)
			{
				result = TranscationReason.PURCHASE;
			}
			else
			{
				try
				{
					result = (TranscationReason)Enum.Parse(typeof(TranscationReason), xAttribute.Value, true);
				}
				catch
				{
					result = TranscationReason.PURCHASE;
				}
			}
			return result;
		}
		/// <summary>
		/// The TRANSACTION child is required. DATE is read from the outer event element, not from
		/// TRANSACTION. AMOUNT is read as a long and COMMENT defaults to an empty string.
		/// </summary>
		public static Action ParseTransaction(bool _Offline, ulong _EventID, XElement _Result)
		{
			XElement xElement = _Result.SelectSingleElement("TRANSACTION");
			if (xElement == null)
			{
				throw new Exception("Error in event notification format: Cant find 'TRANSACTION' node");
			}
			DateTime date = _Result.GetDateTimeAttr("DATE", DateTime.Now);
			long amount = xElement.GetLongAttr("AMOUNT");
			string comment = xElement.GetStrAttr("COMMENT", string.Empty);
			string type = xElement.GetStrAttr("TYPE");
			switch (type.ToLowerInvariant())
			{
			case "h2p":
				{
					Action result;
					// This branch does not use the long amount. It reads AMOUNT again as a double
					// and adds the COUNT and MAXCOUNT attributes.
					PlayerHelpEventArgs args = new PlayerHelpEventArgs(_Offline, date, _EventID, xElement.GetIntAttr("COUNT"), xElement.GetIntAttr("MAXCOUNT"), comment, xElement.GetDoubleAttr("AMOUNT"));
					result = delegate
					{
						EventSink.InvokePlayerHelp(args);
					};
					return result;
				}
			case "lostbonus":
				{
					Action result;
					LossbonusEventArgs args = new LossbonusEventArgs(_Offline, date, _EventID, amount, comment);
					result = delegate
					{
						EventSink.InvokeLossbonus(args);
					};
					return result;
				}
			case "boughtlottery":
				{
					Action result;
					// The reason comes from the TRANSACTION element, so it falls back to PURCHASE
					// when the attribute is missing.
					BoughtLotteryTicketsEventArgs args = new BoughtLotteryTicketsEventArgs(_Offline, date, _EventID, amount, comment, NetUtils.ParseTransactionReason(xElement));
					result = delegate
					{
						EventSink.InvokeBoughtLotteryTickets(args);
					};
					return result;
				}
			case "boughtgold":
				{
					Action result;
					BoughtGoldEventArgs args = new BoughtGoldEventArgs(_Offline, date, _EventID, amount, comment, NetUtils.ParseTransactionReason(xElement));
					result = delegate
					{
						EventSink.InvokeBoughtGold(args);
					};
					return result;
				}
			case "boughtvip":
				{
					Action result;
					BoughtVipEventArgs args = new BoughtVipEventArgs(_Offline, date, _EventID, amount, comment, NetUtils.ParseTransactionReason(xElement));
					result = delegate
					{
						EventSink.InvokeBoughtVip(args);
					};
					return result;
				}
			case "earned":
				{
					Action result;
					EarnedChipsEventArgs args = new EarnedChipsEventArgs(_Offline, date, _EventID, amount, comment);
					result = delegate
					{
						EventSink.InvokeEarnedChips(args);
					};
					return result;
				}
			case "invitebonus":
				{
					Action result;
					InviteBonusEventArgs args = new InviteBonusEventArgs(_Offline, date, _EventID, amount, comment);
					result = delegate
					{
						EventSink.InvokeInviteBonus(args);
					};
					return result;
				}
			case "p2p":
				{
					Action result;
					// The sender fields are optional. NICK and AVATAR default to an empty string,
					// and FROM, LEVEL and FROM_AMOUNT default to 0.
					ChipsGiftedEventArgs args = new ChipsGiftedEventArgs(_Offline, date, _EventID, xElement.GetStrAttr("NICK", string.Empty), xElement.GetULongAttr("FROM", 0uL), amount, comment, xElement.GetStrAttr("AVATAR", string.Empty), xElement.GetIntAttr("LEVEL", 0), xElement.GetLongAttr("FROM_AMOUNT", 0L));
					result = delegate
					{
						EventSink.InvokeChipsGifted(args);
					};
					return result;
				}
			case "bought":
				{
					Action result;
					BoughtChipsEventArgs args = new BoughtChipsEventArgs(_Offline, date, _EventID, amount, comment, NetUtils.ParseTransactionReason(xElement));
					result = delegate
					{
						EventSink.InvokeBoughtChips(args);
					};
					return result;
				}
			}
			// An unknown transaction type is only logged, and the caller gets null.
			Print.LogError("Unknown transaction type: " + type);
			return null;
		}
		/// <summary>
		/// Throws when the sequence itself is null. Each NUMBER's VALUE is mapped through
		/// Cell.IntToType, and the input order is kept, so an empty sequence gives an empty array.
		/// </summary>
		public static CellType[] ParseLastNumbers(IEnumerable<XElement> _Numbers)
		{
			if (_Numbers == null)
			{
				throw new Exception("Error in XML-response format: Node LAST_NUMBERS not found");
			}
			List<CellType> list = new List<CellType>();
			using (IEnumerator<XElement> enumerator = _Numbers.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					XElement current = enumerator.Current;
					list.Add(Cell.IntToType(current.GetIntAttr("VALUE")));
				}
			}
			return list.ToArray();
		}
		/// <summary>
		/// Throws on a null node. Every counter except DOUBLE_ZEROS is read without a fallback; a
		/// missing DOUBLE_ZEROS gives 0.
		/// </summary>
		public static StatInfo ParseStatistics(XElement _Statistics)
		{
			if (_Statistics == null)
			{
				throw new Exception("Error in XML-response format: Node STATISTICS not found");
			}
			return new StatInfo
			{
				LastTypes = NetUtils.ParseLastNumbers(_Statistics.SelectElements("LAST_NUMBERS/NUMBER")),
				BlacksQty = _Statistics.GetIntAttr("BLACKS"),
				RedsQty = _Statistics.GetIntAttr("RED"),
				EvensQty = _Statistics.GetIntAttr("EVENS"),
				OddsQty = _Statistics.GetIntAttr("ODDS"),
				LowQty = _Statistics.GetIntAttr("LOW"),
				HighQty = _Statistics.GetIntAttr("HIGH"),
				ZerosQty = _Statistics.GetIntAttr("ZEROS"),
				DZerosQty = _Statistics.GetIntAttr("DOUBLE_ZEROS", 0)
			};
		}
		/// <summary>
		/// A null sequence gives null rather than an empty array. Hands are sorted by Number
		/// ascending. OrderBy is a stable sort, so hands with the same Number keep their document
		/// order.
		/// </summary>
		public static BlackjackHandInfo[] ParseHands(IEnumerable<XElement> _Hands)
		{
			if (_Hands == null)
			{
				return null;
			}
			List<BlackjackHandInfo> list = new List<BlackjackHandInfo>();
			using (IEnumerator<XElement> enumerator = _Hands.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					XElement current = enumerator.Current;
					list.Add(new BlackjackHandInfo(current));
				}
			}
			return list.OrderBy((BlackjackHandInfo x) => x.Number).ToArray<BlackjackHandInfo>();
		}
		/// <summary>
		/// Both a null sequence and an empty one give null. An element whose name is "canceled" in
		/// any letter case is parsed as a cancelled bet.
		/// </summary>
		public static PlayerBetInfo[] ParseAllBets(IEnumerable<XElement> _Bets, GameID _GID)
		{
			if (_Bets == null || !_Bets.Any<XElement>())
			{
				return null;
			}
			List<PlayerBetInfo> list = new List<PlayerBetInfo>();
			using (IEnumerator<XElement> enumerator = _Bets.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					XElement current = enumerator.Current;
					bool canceled = current.Name.LocalName.ToLowerInvariant() == "canceled";
					list.Add(PlayerBetInfo.Parse(current, _GID, canceled));
				}
			}
			return list.ToArray();
		}
		/// <summary>
		/// Throws on null. FROMID falls back to 1 when missing.
		/// </summary>
		public static Property ParseGift(XElement _Gift)
		{
			if (_Gift == null)
			{
				throw new Exception("Error in XML-response format: Node gift not found");
			}
			return new Property
			{
				ID = _Gift.GetStrAttr("ID"),
				TypeID = _Gift.GetStrAttr("TYPEID"),
				FromID = _Gift.GetULongAttr("FROMID", 1uL)
			};
		}
		/// <summary>
		/// A null sequence gives an empty array; players are added in input order.
		/// </summary>
		public static PlayerInfo[] ParseAllPlayers(IEnumerable<XElement> _Players, GameID _GID)
		{
			List<PlayerInfo> list = new List<PlayerInfo>();
			if (_Players != null)
			{
				using (IEnumerator<XElement> enumerator = _Players.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						XElement current = enumerator.Current;
						list.Add(PlayerInfo.Parse(current, _GID));
					}
				}
			}
			return list.ToArray();
		}
		public static List<PokerPlayerInfo> ParseAllPokerPlayers(IEnumerable<XElement> _Players)
		{
			List<PokerPlayerInfo> list = new List<PokerPlayerInfo>();
			if (_Players != null)
			{
				using (IEnumerator<XElement> enumerator = _Players.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						XElement current = enumerator.Current;
						// The cast requires PlayerInfo.Parse to return a PokerPlayerInfo when
						// given GameID.POKER; any other subtype throws InvalidCastException.
						list.Add((PokerPlayerInfo)PlayerInfo.Parse(current, GameID.POKER));
					}
				}
			}
			return list;
		}
		public static TableInfo[] ParseAllTables(IEnumerable<XElement> _Tables, GameID _DefaultGid)
		{
			List<TableInfo> list = new List<TableInfo>();
			if (_Tables != null)
			{
				using (IEnumerator<XElement> enumerator = _Tables.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						XElement current = enumerator.Current;
						// Tables for which TableInfo.Parse returns null are dropped silently, so
						// the result can be shorter than the input.
						TableInfo tableInfo = TableInfo.Parse(current, _DefaultGid);
						if (tableInfo != null)
						{
							list.Add(tableInfo);
						}
					}
				}
			}
			return list.ToArray();
		}
		/// <summary>
		/// A null sequence gives null. Each element becomes a ReservedPlace built from its ID and
		/// D_PLACE attributes.
		/// </summary>
		public static ReservedPlace[] ParseReceivedPlaces(IEnumerable<XElement> _Nodes)
		{
			if (_Nodes == null)
			{
				return null;
			}
			List<ReservedPlace> list = new List<ReservedPlace>();
			using (IEnumerator<XElement> enumerator = _Nodes.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					XElement current = enumerator.Current;
					list.Add(new ReservedPlace(current.GetULongAttr("ID"), current.GetIntAttr("D_PLACE")));
				}
			}
			return list.ToArray();
		}
		/// <summary>
		/// A null hand, a missing STATE or any unrecognised value all map to PLAYING. The
		/// comparison is case-sensitive, so "busted" also becomes PLAYING.
		/// </summary>
		public static BlackjackHandState ParseHandState(XElement _Hand)
		{
			if (_Hand == null)
			{
				return BlackjackHandState.PLAYING;
			}
			string state = _Hand.GetStrAttr("STATE", "PLAYING");
			switch (state)
			{
			case "DEAL":
				return BlackjackHandState.DEAL;
			case "BLACKJACK":
				return BlackjackHandState.BJ;
			case "BUSTED":
				return BlackjackHandState.BUST;
			case "777":
				return BlackjackHandState.SEVENS;
			case "ROYAL_BLACKJACK":
				return BlackjackHandState.BJ_ROYAL;
			default:
				return BlackjackHandState.PLAYING;
			}
		}
		/// <summary>
		/// A null sequence gives null; otherwise the cards keep their input order.
		/// </summary>
		public static CardInfo[] ParseAllCards(IEnumerable<XElement> _Nodes)
		{
			if (_Nodes == null)
			{
				return null;
			}
			List<CardInfo> list = new List<CardInfo>();
			using (IEnumerator<XElement> enumerator = _Nodes.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					XElement current = enumerator.Current;
					list.Add(CardInfo.Parse(current));
				}
			}
			return list.ToArray();
		}
		/// <summary>
		/// Matching is exact and case-sensitive. Only "French" and "European" are recognised;
		/// anything else, including "french" or null, becomes American.
		/// </summary>
		public static RouletteType ParseRouletteType(string _Type)
		{
			RouletteType result;
			if (_Type == "French")
			{
				result = RouletteType.French;
			}
			else
			{
				if (_Type == "European")
				{
					result = RouletteType.European;
				}
				else
				{
					result = RouletteType.American;
				}
			}
			return result;
		}
		/// <summary>
		/// Splits on commas and parses each part. For example, "3,5,8" gives [3,5,8]. A null or
		/// empty string gives an empty array. An empty part, as in "1,,2" or a trailing comma,
		/// makes int.Parse throw FormatException, while spaces around a number are accepted.
		/// </summary>
		public static int[] ParseIntArray(string activePlacesString)
		{
			int[] result;
			if (string.IsNullOrEmpty(activePlacesString))
			{
				result = new int[0];
			}
			else
			{
				string[] parts = activePlacesString.Split(new char[]
				{
					','
				});
				int[] numbers = new int[parts.Length];
				for (int i = 0; i < parts.Length; i++)
				{
					numbers[i] = int.Parse(parts[i]);
				}
				result = numbers;
			}
			return result;
		}
		/// <summary>
		/// Null or empty input gives an empty array, unlike ParseAllBets, which returns null in
		/// that case.
		/// </summary>
		public static Achievement[] ParseAllAchives(IEnumerable<XElement> _Achives)
		{
			if (_Achives == null || !_Achives.Any<XElement>())
			{
				return new Achievement[0];
			}
			List<Achievement> list = new List<Achievement>();
			using (IEnumerator<XElement> enumerator = _Achives.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					XElement current = enumerator.Current;
					list.Add(NetUtils.ParseAchievement(current));
				}
			}
			return list.ToArray();
		}
		public static Achievement ParseAchievement(XElement _Achievement)
		{
			if (_Achievement == null)
			{
				throw new Exception("Error in XML-response format: Achievement not found");
			}
			// NAME and DESCRIPTION are URL-unescaped. GID falls back to 0. Achieved is true only
			// when ACHIEVED equals exactly 1.
			return new Achievement
			{
				ID = _Achievement.GetULongAttr("ID"),
				Name = WWW.UnEscapeURL(_Achievement.GetStrAttr("NAME")),
				Icon = _Achievement.GetULongAttr("ICONID"),
				Descr = WWW.UnEscapeURL(_Achievement.GetStrAttr("DESCRIPTION")),
				Progress = _Achievement.GetIntAttr("LEVEL"),
				DesiredProgress = _Achievement.GetIntAttr("DESIREDLEVEL"),
				GameID = (GameID)_Achievement.GetULongAttr("GID", 0uL),
				Achieved = (_Achievement.GetIntAttr("ACHIEVED") == 1)
			};
		}
		public static SitNGoTournamentDeskType[] ParseSitNGoTournaments(IEnumerable<XElement> _Info)
		{
			if (_Info == null)
			{
				throw new Exception("Error in XML-response format: SitNGoTournament not found");
			}
			List<SitNGoTournamentDeskType> list = new List<SitNGoTournamentDeskType>();
			using (IEnumerator<XElement> enumerator = _Info.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					XElement current = enumerator.Current;
					SitNGoTournamentDeskType item = new SitNGoTournamentDeskType(current);
					list.Add(item);
				}
			}
			// Throws when the sequence is null. The result is sorted by TournamentBuyIn ascending.
			return list.OrderBy((SitNGoTournamentDeskType item) => item.TournamentBuyIn).ToArray<SitNGoTournamentDeskType>();
		}
		public static ShootoutTournamentDeskType[] ParseShootoutTournaments(IEnumerable<XElement> _Info)
		{
			if (_Info == null)
			{
				throw new Exception("Error in XML-response format: ShootoutTournament not found");
			}
			List<ShootoutTournamentDeskType> list = new List<ShootoutTournamentDeskType>();
			using (IEnumerator<XElement> enumerator = _Info.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					XElement current = enumerator.Current;
					ShootoutTournamentDeskType item = new ShootoutTournamentDeskType(current);
					list.Add(item);
				}
			}
			// Same pattern as the Sit-and-Go parser, but sorted by TournamentRound ascending.
			return list.OrderBy((ShootoutTournamentDeskType item) => item.TournamentRound).ToArray<ShootoutTournamentDeskType>();
		}
		/// <summary>
		/// Multipliers and then coefficients are added in document order, each as a VALUE and
		/// HAPPENED pair. SEED defaults to an empty string. There is no null check on the node.
		/// </summary>
		public static LotteryDesc ParseLottery(XElement _LotteryNode)
		{
			LotteryDesc lotteryDesc = new LotteryDesc();
			IEnumerable<XElement> multipliers = _LotteryNode.SelectElements("/MULTIPLIERS/MULTIPLIER");
			IEnumerable<XElement> coefficients = _LotteryNode.SelectElements("/COEFFICIENTS/COEFFICIENT");
			lotteryDesc.Seed = _LotteryNode.GetStrAttr("SEED", string.Empty);
			using (IEnumerator<XElement> enumerator = multipliers.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					XElement multiplier = enumerator.Current;
					lotteryDesc.AddMultiplier(multiplier.GetDoubleAttr("VALUE"), multiplier.GetBoolAttr("HAPPENED"));
				}
			}
			using (IEnumerator<XElement> enumerator2 = coefficients.GetEnumerator())
			{
				while (enumerator2.MoveNext())
				{
					XElement coefficient = enumerator2.Current;
					lotteryDesc.AddCoefficient(coefficient.GetDoubleAttr("VALUE"), coefficient.GetBoolAttr("HAPPENED"));
				}
			}
			return lotteryDesc;
		}
		public static string ParseServer(XElement _Node)
		{
			if (_Node == null)
			{
				throw new Exception("Error in XML-response format: Server node is empty");
			}
			// Throws on a null node; a missing ID gives an empty string.
			return _Node.GetStrAttr("ID", string.Empty);
		}
		public static Message ParseMessage(XElement _Node)
		{
			if (_Node == null)
			{
				throw new Exception("Error in XML-response format: Message node is empty");
			}
			// TEXT is unescaped as UTF-8. DELETED defaults to false and DATE falls back to the
			// current local time.
			return new Message
			{
				ID = _Node.GetULongAttr("ID"),
				Date = _Node.GetDateTimeAttr("DATE", DateTime.Now),
				Text = WWW.UnEscapeURL(_Node.GetStrAttr("TEXT"), Encoding.UTF8),
				PlayerID = _Node.GetULongAttr("PID"),
				ThreadID = _Node.GetULongAttr("TID"),
				Deleted = _Node.GetBoolAttr("DELETED", false)
			};
		}
		/// <summary>
		/// A null sequence gives an empty array. A message element that fails to parse makes the
		/// whole call throw.
		/// </summary>
		public static Message[] ParseAllMessages(IEnumerable<XElement> _Messages)
		{
			List<Message> list = new List<Message>();
			if (_Messages != null)
			{
				using (IEnumerator<XElement> enumerator = _Messages.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						XElement current = enumerator.Current;
						list.Add(NetUtils.ParseMessage(current));
					}
				}
			}
			return list.ToArray();
		}
		public static MessageThread ParseMessageThread(XElement _Node)
		{
			if (_Node == null)
			{
				throw new Exception("Error in XML-response format: Thread node is empty");
			}
			// READ_LIMIT and UNREAD default to 0 and COMPLETE defaults to false. Players are
			// parsed with GameID.INVALID, and the last constructor argument is default(DateTime).
			int readLimit = _Node.GetIntAttr("READ_LIMIT", 0);
			List<Message> lastMessages = new List<Message>(NetUtils.ParseAllMessages(_Node.SelectElements("MESSAGES/MSG")));
			return new MessageThread(_Node.GetULongAttr("ID"), readLimit, _Node.GetIntAttr("UNREAD", 0), _Node.GetBoolAttr("COMPLETE", false), new List<PlayerInfo>(NetUtils.ParseAllPlayers(_Node.SelectElements("PLAYERS/PLAYER"), GameID.INVALID)), lastMessages, default(DateTime));
		}
		/// <summary>
		/// Null or empty input gives an empty array; each element must parse, or the call throws.
		/// </summary>
		public static QuestInfo[] ParseAllQuests(IEnumerable<XElement> _QuestsNode)
		{
			if (_QuestsNode == null || !_QuestsNode.Any<XElement>())
			{
				return new QuestInfo[0];
			}
			List<QuestInfo> list = new List<QuestInfo>();
			using (IEnumerator<XElement> enumerator = _QuestsNode.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					XElement current = enumerator.Current;
					list.Add(NetUtils.ParseQuest(current));
				}
			}
			return list.ToArray();
		}
		public static QuestInfo ParseQuest(XElement _QuestNode)
		{
			if (_QuestNode == null)
			{
				throw new Exception("Error in XML-response format: QUEST not found");
			}
			QuestInfo questInfo = new QuestInfo
			{
				ID = _QuestNode.GetULongAttr("ID"),
				Type = _QuestNode.GetIntAttr("TYPE", 0),
				Icon = _QuestNode.GetIntAttr("PIC_ID", 0),
				Name = WWW.UnEscapeURL(_QuestNode.GetStrAttr("NAME", string.Empty)),
				CurrentProgress = _QuestNode.GetIntAttr("CURRENT", 0),
				RequiredProgress = _QuestNode.GetIntAttr("REQUIRED", 0),
				Done = (_QuestNode.GetIntAttr("DONE", 0) == 1),
				Claimed = (_QuestNode.GetIntAttr("CLAIMED", 0) == 1),
				JumpDestination = _QuestNode.GetStrAttr("TARGET", string.Empty)
			};
			// REWARD is optional. When it is missing, the chip, gold and ticket rewards keep
			// whatever values QuestInfo starts with.
			XElement xElement = _QuestNode.Element("REWARD");
			if (xElement != null)
			{
				questInfo.RewardChips = xElement.GetIntAttr("CHIPS", 0);
				questInfo.RewardGold = xElement.GetIntAttr("GOLD", 0);
				questInfo.RewardTickets = xElement.GetIntAttr("SCRATCH", 0);
			}
			return questInfo;
		}
		public static PushSettings ParsePushSettings(XElement _Node)
		{
			if (_Node == null)
			{
				throw new Exception("Error in XML-response format: PUSHES not found");
			}
			// Throws on a null node. Each flag is true only when its attribute equals 1; a missing
			// attribute, 0 or any other number gives false.
			return new PushSettings
			{
				ReceiveDailyBonus = (_Node.GetIntAttr("DAILY_BONUS_ENABLED", 0) == 1),
				ReceiveFriendsActivity = (_Node.GetIntAttr("NEW_FRIENDS_ENABLED", 0) == 1),
				ReceiveMessages = (_Node.GetIntAttr("MESSAGES_ENABLED", 0) == 1),
				ReceiveGifts = (_Node.GetIntAttr("GIFTS_AND_TRANSFERS_ENABLED", 0) == 1),
				ReceiveInvites = (_Node.GetIntAttr("INVITES_ENABLED", 0) == 1)
			};
		}
	}
}
