using System;

/// <summary>
/// The static event hub: the network client, the parsed server events and some managers raise
/// their events here, and menus and managers subscribe without knowing each other. Every Invoke
/// method raises its event on the calling thread (the main thread: GameClient and EventBuffer hand
/// everything over there first).
/// This file is named EventSinkHub.cs because EventSink.cs, from the first commit, already holds
/// event argument classes of its own.
/// </summary>
public static class EventSink
{
    /// <summary>
    /// A connection to the game server is up (also after ChangeServer and every reconnect).
    /// </summary>
    public static event Action ConnectionSuccess;

    /// <summary>
    /// A connect attempt failed.
    /// </summary>
    public static event ConnectionFailedEventHandler ConnectionFailed;

    /// <summary>
    /// An established link was lost, or GameClient.DisconnectWithFireEvent dropped it.
    /// </summary>
    public static event DisconnectedFromServerEventHandler DisconnectedFromServer;

    /// <summary>
    /// The server ordered the client to move to another server.
    /// </summary>
    public static event Action<ReconnectEventArgs> Reconnect;

    /// <summary>
    /// The same account logged in elsewhere, so the server closed this session.
    /// </summary>
    public static event Action Crosslogin;

    /// <summary>
    /// The session went offline or came back (with the tables the player sits at).
    /// </summary>
    public static event Action<ConnectionStateEventArgs> ConnectionState;

    public static event BalanceUpdateEventHandler BalanceUpdate;

    public static event ProfileUpdateEventHandler ProfileUpdate;

    public static event LevelEarnedEventHandler LevelEarned;

    public static event AchievementGotEventHandler AchievementGot;

    public static event QuestUpdatedEventHandler QuestUpdated;

    public static event Action<BroadcastEventArgs> Broadcast;

    public static event Action<ServerMessageEventArgs> ServerMessage;

    public static event Action<GiftReceivedEventArgs> GiftReceived;

    public static event Action<GiftOfferEventArgs> GiftOffer;

    public static event Action<GameInviteEventArgs> GameInvite;

    public static event Action<MessageReceiveEventArgs> MessageReceive;

    /// <summary>
    /// A received message was queued for display (EventManager).
    /// </summary>
    public static event MessageEnqueueEventHandler MessageEnqueue;

    public static event Action<FriendshipRequestEventArgs> FriendshipRequest;

    public static event Action<AcceptedAsBuddyEventArgs> AcceptedAsBuddy;

    public static event Action<PlayerHelpEventArgs> PlayerHelp;

    public static event Action<LossbonusEventArgs> Lossbonus;

    public static event Action<BoughtLotteryTicketsEventArgs> BoughtLotteryTickets;

    public static event Action<BoughtGoldEventArgs> BoughtGold;

    public static event Action<BoughtVipEventArgs> BoughtVip;

    public static event Action<BoughtChipsEventArgs> BoughtChips;

    public static event Action<EarnedChipsEventArgs> EarnedChips;

    public static event Action<InviteBonusEventArgs> InviteBonus;

    public static event Action<ChipsGiftedEventArgs> ChipsGifted;

    public static event Action<EverydayLotteryEventArgs> EverydayLottery;

    public static event Action<FriendStatusChangedEventArgs> FriendStatusChanged;

    public static event Action<FriendOnlineEventArgs> FriendOnline;

    public static event Action<FriendStartedPlayingEventArgs> FriendStartedPlaying;

    public static event Action<FriendsPlayingGameEventArgs> FriendsPlayingGame;

    public static event Action<BuddyStartedPlayingEventArgs> BuddyStartedPlaying;

    public static event Action<BuddiesPlayingGameEventArgs> BuddiesPlayingGame;

    public static event Action<NewTableCategoryAvailableEventArgs> NewTableCategoryAvaialbe;

    /// <summary>
    /// A table chat line, raised when the table's EventBuffer plays it.
    /// </summary>
    public static event Action<ChatMessageEventArgs> ChatMessage;

    /// <summary>
    /// A gift sent at a table, raised when the table's EventBuffer plays it.
    /// </summary>
    public static event Action<GameGiftReceivedEventArgs> GameGiftReceived;

    public static event Action<BlackjackPlayerBetEventArgs> BlackjackPlayerBet;

    /// <summary>
    /// The multiview finished a view animation.
    /// </summary>
    public static event Action MultiviewAnimated;

    public static void InvokeConnectionSuccess()
    {
        var handler = ConnectionSuccess;
        if (handler != null)
        {
            handler();
        }
    }

    public static void InvokeConnectionFailed()
    {
        var handler = ConnectionFailed;
        if (handler != null)
        {
            handler();
        }
    }

    public static void InvokeDisconnectedFromServer()
    {
        var handler = DisconnectedFromServer;
        if (handler != null)
        {
            handler();
        }
    }

    public static void InvokeReconnect(ReconnectEventArgs _Args)
    {
        var handler = Reconnect;
        if (handler != null)
        {
            handler(_Args);
        }
    }

    public static void InvokeCrosslogin()
    {
        var handler = Crosslogin;
        if (handler != null)
        {
            handler();
        }
    }

    public static void InvokeConnectionState(ConnectionStateEventArgs _Args)
    {
        var handler = ConnectionState;
        if (handler != null)
        {
            handler(_Args);
        }
    }

    public static void InvokeBalanceUpdate(BalanceUpdateEventsArgs _Args)
    {
        var handler = BalanceUpdate;
        if (handler != null)
        {
            handler(_Args);
        }
    }

    public static void InvokeProfileUpdate(ProfileUpdateEventsArgs _Args)
    {
        var handler = ProfileUpdate;
        if (handler != null)
        {
            handler(_Args);
        }
    }

    public static void InvokeLevelEarned(LevelEarnedEventArgs _Args)
    {
        var handler = LevelEarned;
        if (handler != null)
        {
            handler(_Args);
        }
    }

    public static void InvokeAchievementGot(AchievementGotEventArgs _Args)
    {
        var handler = AchievementGot;
        if (handler != null)
        {
            handler(_Args);
        }
    }

    public static void InvokeQuestUpdated(QuestUpdatedEventArgs _Args)
    {
        var handler = QuestUpdated;
        if (handler != null)
        {
            handler(_Args);
        }
    }

    public static void InvokeBroadcast(BroadcastEventArgs _Args)
    {
        var handler = Broadcast;
        if (handler != null)
        {
            handler(_Args);
        }
    }

    public static void InvokeServerMessage(ServerMessageEventArgs _Args)
    {
        var handler = ServerMessage;
        if (handler != null)
        {
            handler(_Args);
        }
    }

    public static void InvokeGiftReceived(GiftReceivedEventArgs _Args)
    {
        var handler = GiftReceived;
        if (handler != null)
        {
            handler(_Args);
        }
    }

    public static void InvokeGiftOffer(GiftOfferEventArgs _Args)
    {
        var handler = GiftOffer;
        if (handler != null)
        {
            handler(_Args);
        }
    }

    public static void InvokeGameInvite(GameInviteEventArgs _Args)
    {
        var handler = GameInvite;
        if (handler != null)
        {
            handler(_Args);
        }
    }

    public static void InvokeFriendStatusChanged(FriendStatusChangedEventArgs _Args)
    {
        var handler = FriendStatusChanged;
        if (handler != null)
        {
            handler(_Args);
        }
    }

    public static void InvokeBuddyStartedPlaying(BuddyStartedPlayingEventArgs _Args)
    {
        var handler = BuddyStartedPlaying;
        if (handler != null)
        {
            handler(_Args);
        }
    }

    public static void InvokeBuddiesPlayingGame(BuddiesPlayingGameEventArgs _Args)
    {
        var handler = BuddiesPlayingGame;
        if (handler != null)
        {
            handler(_Args);
        }
    }

    public static void InvokeMessageReceive(MessageReceiveEventArgs _Args)
    {
        var handler = MessageReceive;
        if (handler != null)
        {
            handler(_Args);
        }
    }

    public static void InvokeMessageEnqueue(MessageReceiveEventArgs _Args)
    {
        var handler = MessageEnqueue;
        if (handler != null)
        {
            handler(_Args);
        }
    }

    public static void InvokeFriendshipRequest(FriendshipRequestEventArgs _Args)
    {
        var handler = FriendshipRequest;
        if (handler != null)
        {
            handler(_Args);
        }
    }

    public static void InvokeAcceptedAsBuddy(AcceptedAsBuddyEventArgs _Args)
    {
        var handler = AcceptedAsBuddy;
        if (handler != null)
        {
            handler(_Args);
        }
    }

    public static void InvokePlayerHelp(PlayerHelpEventArgs _Args)
    {
        var handler = PlayerHelp;
        if (handler != null)
        {
            handler(_Args);
        }
    }

    public static void InvokeLossbonus(LossbonusEventArgs _Args)
    {
        var handler = Lossbonus;
        if (handler != null)
        {
            handler(_Args);
        }
    }

    public static void InvokeBoughtLotteryTickets(BoughtLotteryTicketsEventArgs _Args)
    {
        var handler = BoughtLotteryTickets;
        if (handler != null)
        {
            handler(_Args);
        }
    }

    public static void InvokeBoughtGold(BoughtGoldEventArgs _Args)
    {
        var handler = BoughtGold;
        if (handler != null)
        {
            handler(_Args);
        }
    }

    public static void InvokeBoughtVip(BoughtVipEventArgs _Args)
    {
        var handler = BoughtVip;
        if (handler != null)
        {
            handler(_Args);
        }
    }

    public static void InvokeBoughtChips(BoughtChipsEventArgs _Args)
    {
        var handler = BoughtChips;
        if (handler != null)
        {
            handler(_Args);
        }
    }

    public static void InvokeEarnedChips(EarnedChipsEventArgs _Args)
    {
        var handler = EarnedChips;
        if (handler != null)
        {
            handler(_Args);
        }
    }

    public static void InvokeInviteBonus(InviteBonusEventArgs _Args)
    {
        var handler = InviteBonus;
        if (handler != null)
        {
            handler(_Args);
        }
    }

    public static void InvokeChipsGifted(ChipsGiftedEventArgs _Args)
    {
        var handler = ChipsGifted;
        if (handler != null)
        {
            handler(_Args);
        }
    }

    public static void InvokeEverydayLottery(EverydayLotteryEventArgs _Args)
    {
        var handler = EverydayLottery;
        if (handler != null)
        {
            handler(_Args);
        }
    }

    public static void InvokeFriendOnline(FriendOnlineEventArgs _Args)
    {
        var handler = FriendOnline;
        if (handler != null)
        {
            handler(_Args);
        }
    }

    public static void InvokeFriendStartedPlaying(FriendStartedPlayingEventArgs _Args)
    {
        var handler = FriendStartedPlaying;
        if (handler != null)
        {
            handler(_Args);
        }
    }

    public static void InvokeFriendsPlayingGame(FriendsPlayingGameEventArgs _Args)
    {
        var handler = FriendsPlayingGame;
        if (handler != null)
        {
            handler(_Args);
        }
    }

    public static void InvokeNewTableCategoryAvailabe(NewTableCategoryAvailableEventArgs _Args)
    {
        var handler = NewTableCategoryAvaialbe;
        if (handler != null)
        {
            handler(_Args);
        }
    }

    public static void InvokeChatMessage(ChatMessageEventArgs _Args)
    {
        var handler = ChatMessage;
        if (handler != null)
        {
            handler(_Args);
        }
    }

    public static void InvokeGameGiftReceived(GameGiftReceivedEventArgs _Args)
    {
        var handler = GameGiftReceived;
        if (handler != null)
        {
            handler(_Args);
        }
    }

    public static void InvokeBlackjackPlayerBet(BlackjackPlayerBetEventArgs _Args)
    {
        var handler = BlackjackPlayerBet;
        if (handler != null)
        {
            handler(_Args);
        }
    }

    public static void InvokeMultiviewAnimated()
    {
        var handler = MultiviewAnimated;
        if (handler != null)
        {
            handler();
        }
    }
}
