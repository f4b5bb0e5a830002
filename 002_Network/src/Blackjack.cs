using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The blackjack table the Table scene holds. Init finds the scene's parts (table layout, dealer,
/// dealer animator, camera rig, sounds), builds the table's screen widgets and seats the players
/// of the session's desk; then it plays the desk events (BlackjackEventArgs from
/// BlackjackNetUtils), one per frame while the camera stands still: seats, rounds, actions, cards,
/// splits, insurance and results. It also maps chip colours to the desk category's nominals.
/// </summary>
public class Blackjack : SceneTable, IChipInfoProvider, IBjDj
{
	public BlackjackTableSetup TableSetup { get; private set; }
	public BlackjackBaseDealerAnimator DealerAnimator { get; private set; }
	public Dealer Dealer { get; private set; }
	public GUIScreenBlackjack Screen { get; private set; }
	public GUIBlackjackMiscellaneous Miscellaneous { get; private set; }
	public GUIBlackjackControlBar ControlBar { get; private set; }

	/// <summary>Init has seated the desk's players and listens to its events.</summary>
	private bool m_Listening;

	private BlackjackTableInfo Info
	{
		get { return Session.Table as BlackjackTableInfo; }
	}

	/// <summary>The account's own seat, or null while spectating.</summary>
	public PlayerManualBlackjack ManualPlayer
	{
		get { return Account.instance == null ? null : GetPlayerByID<PlayerManualBlackjack>(Account.instance.ID); }
	}

	#region SceneTable

	public override IEnumerator Init(Session _Info, Action<float> _LoadProgressUpdate)
	{
		Session = _Info;
		TableSetup = (BlackjackTableSetup)FindObjectOfType(typeof(BlackjackTableSetup));
		Dealer = (Dealer)FindObjectOfType(typeof(Dealer));
		DealerAnimator = (BlackjackBaseDealerAnimator)FindObjectOfType(typeof(BlackjackBaseDealerAnimator));
		GUICamera = (GUICamera)FindObjectOfType(typeof(GUICamera));
		SoundStore = (SoundStore)FindObjectOfType(typeof(SoundStore));
		_LoadProgressUpdate(0.2f);
		yield return null;

		// The table fills the screen, as the menus do, at the offset its slot gave it (HD: up by the top bar).
		Create(new Rect(Offset, UICamera.viewPort.size));
		SoundStore.Initialize();
		CardAtlasManager.Instantiate();
		Screen = GUIScreenBlackjack.Instantiate(this);
		Miscellaneous = GUIBlackjackMiscellaneous.Instantiate(this);
		ControlBar = GUIBlackjackControlBar.Instantiate(this);
		Dealer.Init(this);
		DealerAnimator.Init(this);
		BetDeskInfoBlackjack betDesk = (BetDeskInfoBlackjack)FindObjectOfType(typeof(BetDeskInfoBlackjack));
		if (betDesk != null)
			betDesk.Init(this);
		_LoadProgressUpdate(0.6f);
		yield return null;

		// Seats' chat balloons, the quick chat panel, the chat (hidden, it keeps the history) and gifts.
		UIRootForPlayerChat = UINode.Create(this, "player_chat", RectInLCS);
		FastActionsPanel = UIFastActionsPanel.Create(this);
		UIDialogChat.Instantiate(this, null, true);
		GUIGiftAnim = GUIGiftAnimator.Create(this);
		EventBuffer.BeginListenTable(Session.Table.ID);
		BlackjackEventArgs.Received += OnBlackjackEvent;
		EventSink.BlackjackPlayerBet += OnPlayerBet;
		ApplyState(Info);
		m_Listening = true;
		_LoadProgressUpdate(1f);
	}

	#endregion

	#region Table

	public override Rect ChatButtonRect
	{
		get { return GUIBlackjackControlBarAnimatorHD.ChatRect; }
	}

	/// <summary>
	/// The on-screen rect above the seat's chip tray; false when the seat or its tray is unknown.
	/// </summary>
	public override bool GetRectForPlayer(PlayerBase _Player, ref Rect _Rect)
	{
		if (_Player == null || TableSetup == null || GUICamera == null || _Player.PlaceIndex < 0 || _Player.PlaceIndex >= TableSetup.PlayerPlaces.Length)
			return false;

		Vector3 screen = GUICamera.Camera.WorldToScreenPoint(TableSetup.PlayerPlaces[_Player.PlaceIndex].TrayPlace.transform.position);
		Vector3 pos = UICamera.Camera.ScreenToWorldPoint(screen);
		_Rect = new Rect(pos.x - GUIPlayerViewPortrait.DEFAULT_WIDTH * 0.5f, pos.y, GUIPlayerViewPortrait.DEFAULT_WIDTH, GUIPlayerViewPortrait.DEFAULT_HEIGHT);
		return true;
	}

	/// <summary>
	/// The gift view of the player's seat panel; null when the player is not seated.
	/// </summary>
	public override UINode GetGiftView(ulong _PlayerID)
	{
		foreach (GUIPlayerViewBlackjack view in GetComponentsInChildren<GUIPlayerViewBlackjack>())
		{
			if (view.IsValid && view.Player.Info.ID == _PlayerID)
				return view.GiftView;
		}
		return null;
	}

	/// <summary>
	/// Opens the table's chat, _Text in its field.
	/// </summary>
	public override void OpenChat(string _Text)
	{
		UIDialogChat.Instantiate(this, _Text);
	}

	/// <summary>
	/// Plays the next queued desk event of this table; those queued while the table loads wait
	/// for the end of Init.
	/// </summary>
	protected override void LoadMessage()
	{
		if (m_Listening)
			EventBuffer.Update(Session.Table.ID);
	}

	protected override void DoDestroy()
	{
		BlackjackEventArgs.Received -= OnBlackjackEvent;
		EventSink.BlackjackPlayerBet -= OnPlayerBet;
		if (Screen != null)
			CardAtlasManager.DestroyInstance();
		base.DoDestroy();
	}

	/// <summary>
	/// A seated player stands up and leaves the desk; an observer only leaves.
	/// </summary>
	protected override void ReturnFromTable()
	{
		if (Session != null && Session.Table != null && TableManager.instance != null)
			TableManager.instance.Leave(Session.Table, null);
		base.ReturnFromTable();
	}

	#endregion

	#region Desk events

	private void OnBlackjackEvent(BlackjackEventArgs _Args)
	{
		if (!CheckEvent(_Args))
			return;

		switch (_Args.Type)
		{
		case BlackjackEventArgs.Kind.State:
			_Args.Table.GameID = GameID.BLACKJACK;
			Session.Table = _Args.Table;
			RemoveAllPlayers();
			DealerAnimator.HardReset();
			ApplyState(_Args.Table);
			break;
		case BlackjackEventArgs.Kind.Join:
		case BlackjackEventArgs.Kind.Leave:
			{
				bool join = _Args.Type == BlackjackEventArgs.Kind.Join;
				List<PlayerInfo> players = new List<PlayerInfo>(Info.Players);
				players.RemoveAll(p => p.ID == _Args.PlayerID);
				if (join)
					players.Add(_Args.Player);
				Info.Players = players.ToArray();
				UnseatPlayer(GetPlayerByID<PlayerBlackjack>(_Args.PlayerID));
				if (join)
					SeatPlayer(_Args.Player, true);
				break;
			}
		case BlackjackEventArgs.Kind.Round:
			OnRound(_Args);
			break;
		case BlackjackEventArgs.Kind.Actions:
			{
				PlayerBlackjack player = GetPlayerByPlace<PlayerBlackjack>(_Args.Place);
				if (player != null)
					player.SetActions(_Args.DealID, _Args.Hand, _Args.Actions, _Args.Timeout, _Args.Countdown);
				break;
			}
		case BlackjackEventArgs.Kind.Card:
			OnCard(_Args);
			break;
		case BlackjackEventArgs.Kind.Split:
			OnSplit(_Args);
			break;
		case BlackjackEventArgs.Kind.Insurance:
			{
				PlayerBlackjack player = GetPlayerByPlace<PlayerBlackjack>(_Args.Place);
				BlackjackHandInfo hand = player == null ? null : player.BjInfo.GetHand(_Args.Hand);
				if (hand == null)
					break;
				hand.Insurance = _Args.Amount;
				player.BjInfo.DAmount -= _Args.Amount;
				player.Money = player.BjInfo.DAmount;
				DealerAnimator.Insurance(player, _Args.Amount, null, () =>
				{
					if (player.InGame())
						Miscellaneous.ShowInsuranceValue(player);
				}, false, _Args.Hand);
				break;
			}
		case BlackjackEventArgs.Kind.OpenDealerCard:
			ReplaceClosedDealerCard(_Args.Card);
			DealerAnimator.SetClosedDealerCard(_Args.Card);
			DealerAnimator.OpenDealerCard(() => DealerAnimator.SetPoints(null, 1, _Args.State, false), false);
			break;
		case BlackjackEventArgs.Kind.Result:
			OnResult(_Args);
			break;
		case BlackjackEventArgs.Kind.Balance:
			break;
		}
	}

	/// <summary>
	/// A seat's bet after the betting round is a double down: the hand takes the server's stake
	/// and the seat its money, and the added chips go to the hand.
	/// </summary>
	private void OnPlayerBet(BlackjackPlayerBetEventArgs _Args)
	{
		if (!CheckEvent(_Args) || Info.Round == BlackjackTableInfo.RoundType.Bets)
			return;
		PlayerBlackjack player = GetPlayerByPlace<PlayerBlackjack>(_Args.PlaceID);
		BlackjackHandInfo hand = player == null ? null : player.BjInfo.GetHand(_Args.HandID);
		if (hand == null || _Args.Amount <= hand.Amount)
			return;
		hand.Amount = _Args.Amount;
		player.BjInfo.DAmount = _Args.DAmount;
		player.Money = _Args.DAmount;
		Miscellaneous.ShowStackValue(player);
		DealerAnimator.Doubledown(player, _Args.Amount, null, () =>
		{
			if (player.InGame())
				player.UpdateStackValue();
		}, false, hand.Number);
	}

	/// <summary>
	/// Seats the desk's players and lays out the cards and bets already on the table at once.
	/// </summary>
	private void ApplyState(BlackjackTableInfo _Table)
	{
		if (_Table.Players != null)
		{
			foreach (PlayerInfo info in _Table.Players)
			{
				BlackjackPlayerInfo bjInfo = info as BlackjackPlayerInfo;
				if (bjInfo == null)
					continue;
				PlayerBlackjack player = SeatPlayer(bjInfo, false);
				foreach (BlackjackHandInfo hand in bjInfo.Hands)
				{
					if (hand.Amount > 0)
						DealerAnimator.Stack(player, hand.Amount, null, null, true, hand.Number);
					if (hand.Cards.Count > 0)
						DealerAnimator.DealDiff(player, hand.Number, hand.Cards.ToArray(), null, true);
				}
			}
		}
		if (_Table.DealerCards.Length > 0)
			DealerAnimator.DealDiff(null, 1, _Table.DealerCards, null, true);
	}

	private PlayerBlackjack SeatPlayer(BlackjackPlayerInfo _Info, bool _Created)
	{
		GameObject seat = new GameObject("Player" + _Info.Place);
		seat.transform.parent = transform;
		bool own = Account.instance != null && _Info.ID == Account.instance.ID;
		PlayerBlackjack player = own ? (PlayerBlackjack)seat.AddComponent<PlayerManualBlackjack>() : seat.AddComponent<PlayerHostBlackjack>();
		player.Initialize(this, _Info, _Created);
		AddPlayer(player);
		GUIPlayerViewBlackjack.Instantiate(this, player);
		if (own && Session.Spectate)
			Session.Spectate = false;
		return player;
	}

	private void UnseatPlayer(PlayerBlackjack _Player)
	{
		if (_Player == null)
			return;
		_Player.Unitialize();
		RemovePlayer(_Player);
		Destroy(_Player.gameObject);
	}

	private void OnRound(BlackjackEventArgs _Args)
	{
		BlackjackTableInfo info = Info;
		BlackjackTableInfo.RoundType previous = info.Round;
		info.Round = _Args.Round;
		info.DealID = _Args.DealID;
		info.Countdown = _Args.Countdown;
		info.Timeout = _Args.Timeout;
		Session.GameInProcess = _Args.Round != BlackjackTableInfo.RoundType.None;

		if (_Args.Round == BlackjackTableInfo.RoundType.Bets)
		{
			// A new deal: every seat starts again with one empty hand.
			info.DealerCards = new CardInfo[0];
			DealerAnimator.Reset();
			foreach (PlayerBase player in Players)
			{
				PlayerBlackjack bjPlayer = player as PlayerBlackjack;
				if (bjPlayer == null)
					continue;
				bjPlayer.BjInfo.Hands = new BlackjackHandInfo[] { new BlackjackHandInfo() { Number = 1 } };
				DealerAnimator.ResetPlace(bjPlayer);
			}
			DidBuyInThisRound = false;
		}
		else if (_Args.Round != BlackjackTableInfo.RoundType.None)
		{
			// The deal starts when the bets are in; the dealer waits for insurance, then peeks.
			if (previous == BlackjackTableInfo.RoundType.Bets)
				DealerAnimator.PrepareToDeal();
			if (_Args.Round == BlackjackTableInfo.RoundType.Insurance)
				DealerAnimator.ViewDealerCard(null, false);
			else if (previous == BlackjackTableInfo.RoundType.Insurance)
				DealerAnimator.ViewDealerCard(null, false, true);
			if (_Args.Round == BlackjackTableInfo.RoundType.Decisions)
				DealerAnimator.WaitForDecision();
		}
	}

	private void OnCard(BlackjackEventArgs _Args)
	{
		if (_Args.Place == BlackjackBaseDealerAnimator.DEALER_CARD_INDEX)
		{
			List<CardInfo> cards = new List<CardInfo>(Info.DealerCards);
			cards.Add(_Args.Card);
			Info.DealerCards = cards.ToArray();
			DealerAnimator.Deal(BlackjackBaseDealerAnimator.DEALER_CARD_INDEX, 1, null, _Args.Card, () => DealerAnimator.SetPoints(null, 1, _Args.State, false), false);
			return;
		}

		PlayerBlackjack player = GetPlayerByPlace<PlayerBlackjack>(_Args.Place);
		BlackjackHandInfo hand = player == null ? null : player.BjInfo.GetHand(_Args.Hand);
		if (hand == null)
			return;

		hand.Cards.Add(_Args.Card);
		hand.State = _Args.State;
		player.CardActionBegin();
		DealerAnimator.Deal(player, _Args.Hand, _Args.Card, () =>
		{
			if (!player.InGame())
				return;
			player.CardActionEnd();
			DealerAnimator.SetPoints(player, hand.Number, hand.State, false);
			if (hand.State == BlackjackHandState.BUST)
				DealerAnimator.GrabBustedCard(player.PlaceIndex, hand.Number, BlackjackHandInfo.GetIds(player.BjInfo.Hands), false);
		}, false);
	}

	/// <summary>
	/// The seed hand becomes Hand1 (its first card plus the first new card) and Hand2 (its second
	/// card plus the second new card), each with the seed's bet.
	/// </summary>
	private void OnSplit(BlackjackEventArgs _Args)
	{
		PlayerBlackjack player = GetPlayerByPlace<PlayerBlackjack>(_Args.Place);
		BlackjackHandInfo seed = player == null ? null : player.BjInfo.GetHand(_Args.Hand);
		if (seed == null || seed.Cards.Count != 2)
			return;

		double bet = _Args.Amount > 0 ? _Args.Amount : seed.Amount;
		BlackjackHandInfo hand1 = new BlackjackHandInfo() { Number = _Args.Hand1, Amount = bet, Insurance = seed.Insurance, State = BlackjackHandState.PLAYING };
		hand1.Cards.Add(seed.Cards[0]);
		hand1.Cards.Add(_Args.Cards[0]);
		BlackjackHandInfo hand2 = new BlackjackHandInfo() { Number = _Args.Hand2, Amount = bet, State = BlackjackHandState.PLAYING };
		hand2.Cards.Add(seed.Cards[1]);
		hand2.Cards.Add(_Args.Cards[1]);

		List<BlackjackHandInfo> hands = new List<BlackjackHandInfo>(player.BjInfo.Hands);
		int index = hands.IndexOf(seed);
		hands.RemoveAt(index);
		hands.Insert(index, hand2);
		hands.Insert(index, hand1);
		player.BjInfo.Hands = hands.ToArray();
		player.BjInfo.DAmount -= bet;
		player.Money = player.BjInfo.DAmount;

		DealerAnimator.SplitChips(player, bet, _Args.Hand, _Args.Hand1, _Args.Hand2, null, null);
		DealerAnimator.SplitCards(player, _Args.Hand, _Args.Hand1, _Args.Hand2, _Args.Cards, null, null);
		player.TryShowHand(true, false);
	}

	private void OnResult(BlackjackEventArgs _Args)
	{
		Info.Round = BlackjackTableInfo.RoundType.Result;
		// Insurance pays 2 to 1 against the dealer's blackjack and is lost otherwise.
		bool soft;
		PayoutInsurances(Info.DealerCards.Length == 2 && GUIHandStatus.Score(Info.DealerCards, out soft) == 21 ? 3 : 0);
		Dictionary<PlayerBlackjack, double> wins = new Dictionary<PlayerBlackjack, double>();
		foreach (BlackjackEventArgs result in _Args.Results)
		{
			PlayerBlackjack player = GetPlayerByPlace<PlayerBlackjack>(result.Place);
			BlackjackHandInfo hand = player == null ? null : player.BjInfo.GetHand(result.Hand);
			if (hand == null)
				continue;

			hand.State = result.State;
			player.BjInfo.DAmount = result.DAmount;
			double win;
			wins.TryGetValue(player, out win);
			wins[player] = win + result.Win;
			DealerAnimator.SetPoints(player, hand.Number, result.State, true, result.Win);
			DealerAnimator.Payout(player, result.Win, hand.Number, null, null, () =>
			{
				if (player.InGame())
					player.UpdateStackValue();
			}, false);
		}
		foreach (KeyValuePair<PlayerBlackjack, double> win in wins)
			win.Key.OnWin(win.Value);
	}

	/// <summary>
	/// Settles every insured hand, paying _Times its insurance.
	/// </summary>
	private void PayoutInsurances(double _Times)
	{
		foreach (PlayerBase player in Players)
		{
			PlayerBlackjack bjPlayer = player as PlayerBlackjack;
			if (bjPlayer == null)
				continue;
			foreach (BlackjackHandInfo hand in bjPlayer.BjInfo.Hands)
			{
				if (hand.Insurance <= 0)
					continue;
				DealerAnimator.PayoutInsurance(bjPlayer, _Times * hand.Insurance, null, null, null, false, hand.Number);
			}
		}
	}

	private void ReplaceClosedDealerCard(CardInfo _Card)
	{
		CardInfo[] cards = Info.DealerCards;
		for (int i = 0; i < cards.Length; i++)
		{
			if (cards[i] == null)
			{
				cards[i] = _Card;
				return;
			}
		}
	}

	#endregion

	#region Player support

	/// <summary>True while the local player has nothing to decide (or is not seated).</summary>
	public bool PlayerManualHasNotActions()
	{
		PlayerManualBlackjack manual = ManualPlayer;
		return manual == null || manual.PlayerHasNotActions;
	}

	/// <summary>Every seat re-checks whether its decision timer and scores show.</summary>
	public void UpdateProgressAvailabilities()
	{
		foreach (PlayerBase player in Players)
		{
			PlayerBlackjack bjPlayer = player as PlayerBlackjack;
			if (bjPlayer != null && bjPlayer.InGame())
				bjPlayer.TryShowHand(false, false);
		}
	}

	/// <summary>Turns the camera to the local seat: its cards (_Cards) or the seat view.</summary>
	public void ShowPlace(bool _Cards)
	{
		PlayerManualBlackjack manual = ManualPlayer;
		if (manual == null)
			GUICamera.Spectate();
		else if (_Cards)
			GUICamera.ShowCards(manual.PlaceIndex);
		else
			GUICamera.ShowPlace(manual.PlaceIndex);
	}

	#endregion

	#region IChipInfoProvider

	/// <summary>The desk category's chip nominals, ascending.</summary>
	public long[] ChipCategories()
	{
		BlackjackTableInfo info = Info;
		return info != null && info.Category != null ? info.Category.Chips : new long[0];
	}

	/// <summary>Red is the smallest nominal, Green the next, and so on; 0 beyond the category.</summary>
	public long GetChipCostByType(ChipType _Type)
	{
		long[] chips = ChipCategories();
		int index = (int)_Type - (int)ChipType.Red;
		return index >= 0 && index < chips.Length ? chips[index] : 0;
	}

	public ChipType GetChipTypeByCost(long _Cost)
	{
		int index = Array.IndexOf(ChipCategories(), _Cost);
		return index < 0 || index > (int)ChipType.Purple - (int)ChipType.Red ? ChipType.none : (ChipType)((int)ChipType.Red + index);
	}

	public int GetMaxChipNominalTextLength()
	{
		int length = 0;
		foreach (long chip in ChipCategories())
			length = Mathf.Max(length, Utility.CashToCompactString(chip).Length);
		return length;
	}

	public float ChipWidth()
	{
		return ChipStoreBlackjack.BLACKJACK_CHIP_HEIGHT;
	}

	#endregion

	#region Sounds

	public void ChipsRestakeSound(GameObject _Source) { Play3D(_Source, "ChipsRestake"); }
	public void PutOneChipInTray(GameObject _Source) { Play3D(_Source, "PutOneChipInTray"); }
	public void ChipsInHandSound(GameObject _Source) { Play3D(_Source, "ChipsInHand"); }
	public void PutCardSound(GameObject _Source) { Play3D(_Source, "PutCard"); }
	public void GetCardSound(GameObject _Source) { Play3D(_Source, "GetCard"); }
	public void GetClosedCardSound(GameObject _Source) { Play3D(_Source, "GetClosedCard"); }
	public void OpenDealerCardSound(GameObject _Source) { Play3D(_Source, "OpenDealerCard"); }
	public void CollectCardsSound(GameObject _Source) { Play3D(_Source, "CollectCards"); }
	public void DeckCardSound(GameObject _Source) { Play3D(_Source, "DeckCard"); }
	public void DealersAceSound(GameObject _Source) { Play3D(_Source, "DealersAce"); }
	public void DealerInsureSound(GameObject _Source) { Play3D(_Source, "DealerInsure"); }
	public void SplitSound(GameObject _Source) { Play3D(_Source, "Split"); }
	public void MoveChipsSplitSound(GameObject _Source) { Play3D(_Source, "MoveChipsSplit"); }

	/// <summary>_Many: a big stack moves.</summary>
	public void MoveChipsToDealerSound(GameObject _Source, bool _Many) { Play3D(_Source, _Many ? "MoveManyChipsToDealer" : "MoveChipsToDealer"); }
	public void MoveChipsToPlayerSound(GameObject _Source, bool _Many) { Play3D(_Source, _Many ? "MoveManyChipsToPlayer" : "MoveChipsToPlayer"); }

	/// <summary>Bet sound by the number of chips put down: one, a few, or many.</summary>
	public void BetSound(GameObject _Source, int _ChipsNum) { Play3D(_Source, _ChipsNum <= 1 ? "BetOneChip" : (_ChipsNum <= 4 ? "BetFewChips" : "BetManyChips")); }

	public void SimpleWinSound() { Play2D("Win"); }
	public void ChipsComeSound() { Play2D("ChipsCome"); }

	private void Play3D(GameObject _Source, string _Track)
	{
		if (SoundStore != null && _Source != null)
			SoundStore.PlaySfx3D(_Source, _Track);
	}

	private void Play2D(string _Track)
	{
		if (SoundStore != null)
			SoundStore.PlaySfx2D(_Track);
	}

	#endregion
}
