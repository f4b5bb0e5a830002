using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Network;

/// <summary>
/// Parses the &lt;EVENT TYPE="..."&gt; of a blackjack desk notification
/// (<c>&lt;R&gt;&lt;R DESKID GID/&gt;&lt;P&gt;&lt;EVENT/&gt;&lt;/P&gt;&lt;/R&gt;</c>, NetUtils.ProcessDesk) into the
/// event the table acts on, and returns the work that queues it. Parsing happens now, so a bad
/// event throws before anything is queued. TYPE is case-insensitive; an unknown TYPE gives null.
/// Common attributes: PLACE (0-based seat, 3 = dealer), HAND (hand number, 1 first), DEAL.
/// </summary>
public static class BlackjackNetUtils
{
	public static Action Parse(ulong _DeskID, XElement _Event)
	{
		GameEventArgs args = ParseArgs(_DeskID, _Event);
		if (args == null)
			return null;

		return delegate
		{
			EventBuffer.Enqueue(args);
		};
	}

	/// <summary>
	/// The event itself: BlackjackPlayerBetEventArgs for BET, BlackjackEventArgs for the others.
	/// </summary>
	public static GameEventArgs ParseArgs(ulong _DeskID, XElement _Event)
	{
		if (_Event == null)
			throw new Exception("Error in desk notification format: Cant find 'EVENT' node");

		string type = _Event.GetStrAttr("TYPE", string.Empty).ToUpperInvariant();
		if (type == "BET")
		{
			return new BlackjackPlayerBetEventArgs(_DeskID, _Event.GetIntAttr("PLACE"), _Event.GetLongAttr("DEAL", 0),
				_Event.GetIntAttr("HAND", 1), _Event.GetDoubleAttr("AMOUNT"), _Event.GetDoubleAttr("D_AMOUNT"),
				_Event.GetBoolAttr("CONFIRMED", false));
		}

		BlackjackEventArgs args;
		switch (type)
		{
		case "STATE":
			args = new BlackjackEventArgs(_DeskID, BlackjackEventArgs.Kind.State);
			args.Table = new BlackjackTableInfo(_Event.Element("DESK"));
			break;
		case "JOIN":
			args = new BlackjackEventArgs(_DeskID, BlackjackEventArgs.Kind.Join);
			args.Player = (BlackjackPlayerInfo)PlayerInfo.Parse(_Event.Element("PLAYER"), GameID.BLACKJACK);
			args.PlayerID = args.Player.ID;
			args.Place = args.Player.Place;
			break;
		case "LEAVE":
			args = new BlackjackEventArgs(_DeskID, BlackjackEventArgs.Kind.Leave);
			args.PlayerID = _Event.GetULongAttr("PID");
			args.Place = _Event.GetIntAttr("PLACE", 0);
			break;
		case "ROUND":
			args = new BlackjackEventArgs(_DeskID, BlackjackEventArgs.Kind.Round);
			args.Round = ParseRound(_Event.GetStrAttr("ROUND"));
			ReadTimer(args, _Event);
			break;
		case "ACTIONS":
			args = new BlackjackEventArgs(_DeskID, BlackjackEventArgs.Kind.Actions);
			ReadHand(args, _Event);
			args.Actions = ParseActions(_Event.GetStrAttr("ACTIONS", string.Empty));
			ReadTimer(args, _Event);
			break;
		case "CARD":
			args = new BlackjackEventArgs(_DeskID, BlackjackEventArgs.Kind.Card);
			ReadHand(args, _Event);
			args.Card = CardInfo.Parse(_Event.Element("CARD"));
			args.State = NetUtils.ParseHandState(_Event);
			break;
		case "SPLIT":
			args = new BlackjackEventArgs(_DeskID, BlackjackEventArgs.Kind.Split);
			ReadHand(args, _Event);
			args.Hand1 = _Event.GetIntAttr("HAND1");
			args.Hand2 = _Event.GetIntAttr("HAND2");
			args.Amount = _Event.GetDoubleAttr("AMOUNT", 0);
			args.Cards = NetUtils.ParseAllCards(_Event.Elements("CARD"));
			if (args.Cards.Length != 2)
				throw new Exception("Error in desk notification format: SPLIT needs two CARD nodes");
			break;
		case "INSURANCE":
			args = new BlackjackEventArgs(_DeskID, BlackjackEventArgs.Kind.Insurance);
			ReadHand(args, _Event);
			args.Amount = _Event.GetDoubleAttr("AMOUNT");
			break;
		case "OPEN":
			args = new BlackjackEventArgs(_DeskID, BlackjackEventArgs.Kind.OpenDealerCard);
			args.Place = BlackjackBaseDealerAnimator.DEALER_CARD_INDEX;
			args.Card = CardInfo.Parse(_Event.Element("CARD"));
			if (args.Card == null)
				throw new Exception("Error in desk notification format: OPEN needs a CARD node");
			args.State = NetUtils.ParseHandState(_Event);
			break;
		case "RESULT":
			args = new BlackjackEventArgs(_DeskID, BlackjackEventArgs.Kind.Result);
			List<BlackjackEventArgs> results = new List<BlackjackEventArgs>();
			foreach (XElement hand in _Event.Elements("HAND"))
			{
				BlackjackEventArgs result = new BlackjackEventArgs(_DeskID, BlackjackEventArgs.Kind.Result);
				result.Place = hand.GetIntAttr("PLACE");
				result.Hand = hand.GetIntAttr("NUMBER", 1);
				result.State = ParseResult(hand);
				result.Win = hand.GetDoubleAttr("WIN", 0);
				result.DAmount = hand.GetDoubleAttr("D_AMOUNT");
				results.Add(result);
			}
			args.Results = results.ToArray();
			break;
		case "BALANCE":
			args = new BlackjackEventArgs(_DeskID, BlackjackEventArgs.Kind.Balance);
			args.Amount = _Event.GetDoubleAttr("AMOUNT");
			args.FreeAmount = _Event.GetDoubleAttr("FREEAMOUNT", args.Amount);
			break;
		default:
			Print.LogWarning("Unknown blackjack event type: " + type);
			return null;
		}
		args.DealID = _Event.GetLongAttr("DEAL", 0);
		return args;
	}

	/// <summary>
	/// NONE, BETS, INSURANCE, DECISIONS or RESULT (any case); anything else is None.
	/// </summary>
	public static BlackjackTableInfo.RoundType ParseRound(string _Round)
	{
		switch ((_Round ?? string.Empty).ToUpperInvariant())
		{
		case "BETS": return BlackjackTableInfo.RoundType.Bets;
		case "INSURANCE": return BlackjackTableInfo.RoundType.Insurance;
		case "DECISIONS": return BlackjackTableInfo.RoundType.Decisions;
		case "RESULT": return BlackjackTableInfo.RoundType.Result;
		default: return BlackjackTableInfo.RoundType.None;
		}
	}

	/// <summary>
	/// A comma list of BlackjackPlayerAction names, e.g. "Hit,Stand,Double"; empty is None. An
	/// unknown name throws.
	/// </summary>
	public static BlackjackPlayerAction ParseActions(string _Actions)
	{
		BlackjackPlayerAction actions = BlackjackPlayerAction.None;
		foreach (string name in _Actions.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			actions |= (BlackjackPlayerAction)Enum.Parse(typeof(BlackjackPlayerAction), name.Trim(), true);
		return actions;
	}

	/// <summary>
	/// A result HAND's RESULT: WIN, LOSE or DRAW, else a hand-state name (BLACKJACK, BUSTED...),
	/// which NetUtils.ParseHandState reads as the hand's STATE.
	/// </summary>
	public static BlackjackHandState ParseResult(XElement _Hand)
	{
		string result = _Hand.GetStrAttr("RESULT");
		switch (result)
		{
		case "WIN": return BlackjackHandState.WIN;
		case "LOSE": return BlackjackHandState.LOSE;
		case "DRAW": return BlackjackHandState.DRAW;
		}
		_Hand.SetAttributeValue("STATE", result);
		return NetUtils.ParseHandState(_Hand);
	}

	private static void ReadHand(BlackjackEventArgs _Args, XElement _Event)
	{
		_Args.Place = _Event.GetIntAttr("PLACE");
		_Args.Hand = _Event.GetIntAttr("HAND", 1);
	}

	private static void ReadTimer(BlackjackEventArgs _Args, XElement _Event)
	{
		_Args.Countdown = (float)_Event.GetDoubleAttr("COUNTDOWN", 0);
		_Args.Timeout = (float)_Event.GetDoubleAttr("TIMEOUT", 0);
	}
}
