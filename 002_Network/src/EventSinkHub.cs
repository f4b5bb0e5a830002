/*
 * Keeps one static event per app-wide notification plus one Invoke method per event, so a raiser
 * calls EventSink.InvokeX and every subscribed handler runs synchronously, in subscription order,
 * before that call returns. Nothing is queued or replayed, so a handler added after an Invoke
 * never sees that notification. Because the events are static, each handler's target stays
 * reachable until it is removed with -=. An object that subscribes must therefore unsubscribe when
 * it goes away, or it keeps being called.
 */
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

    /// <summary>
    /// The Invoke method passes one BalanceUpdateEventsArgs, so handlers of this delegate type take
    /// that single argument; ProfileUpdate below likewise takes ProfileUpdateEventsArgs.
    /// </summary>
    public static event BalanceUpdateEventHandler BalanceUpdate;

    public static event ProfileUpdateEventHandler ProfileUpdate;

    /// <summary>
    /// LevelEarned, AchievementGot and QuestUpdated use their own delegate types, each called with
    /// one argument of the matching EventArgs class.
    /// </summary>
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

    /// <summary>
    /// FriendStatusChanged, FriendOnline and FriendStartedPlaying are separate events with separate
    /// Invoke methods, so a listener that needs every kind of friend change subscribes to each.
    /// </summary>
    public static event Action<FriendStatusChangedEventArgs> FriendStatusChanged;

    public static event Action<FriendOnlineEventArgs> FriendOnline;

    public static event Action<FriendStartedPlayingEventArgs> FriendStartedPlaying;

    public static event Action<FriendsPlayingGameEventArgs> FriendsPlayingGame;

    /// <summary>
    /// The Buddy events are a distinct pair from the Friend events, with their own argument types;
    /// raising one never raises the other.
    /// </summary>
    public static event Action<BuddyStartedPlayingEventArgs> BuddyStartedPlaying;

    public static event Action<BuddiesPlayingGameEventArgs> BuddiesPlayingGame;

    /// <summary>
    /// The event is spelled NewTableCategoryAvaialbe while its raiser is
    /// InvokeNewTableCategoryAvailabe, so subscribers use the first spelling and raisers the
    /// second.
    /// </summary>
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

    /// <summary>
    /// All Invoke methods share this shape. An event with no handlers is null, and the check keeps
    /// that case from throwing NullReferenceException; with handlers, every one runs before the
    /// method returns.
    /// </summary>
    public static void InvokeConnectionSuccess()
    {
        if (ConnectionSuccess != null)
            ConnectionSuccess();
    }

    /// <summary>
    /// This is called with no arguments, so ConnectionFailedEventHandler and, below,
    /// DisconnectedFromServerEventHandler are parameterless delegates.
    /// </summary>
    public static void InvokeConnectionFailed()
    {
        if (ConnectionFailed != null)
            ConnectionFailed();
    }

    public static void InvokeDisconnectedFromServer()
    {
        if (DisconnectedFromServer != null)
            DisconnectedFromServer();
    }

    /// <summary>
    /// The ReconnectEventArgs object is passed through untouched, so every Reconnect handler sees
    /// the same instance.
    /// </summary>
    public static void InvokeReconnect(ReconnectEventArgs _Args)
    {
        if (Reconnect != null)
            Reconnect(_Args);
    }

    public static void InvokeCrosslogin()
    {
        if (Crosslogin != null)
            Crosslogin();
    }

    public static void InvokeConnectionState(ConnectionStateEventArgs _Args)
    {
        if (ConnectionState != null)
            ConnectionState(_Args);
    }

    /// <summary>
    /// If a handler throws, the exception leaves this method and the handlers subscribed after it
    /// are not called for this update; the same holds for every Invoke here.
    /// </summary>
    public static void InvokeBalanceUpdate(BalanceUpdateEventsArgs _Args)
    {
        if (BalanceUpdate != null)
            BalanceUpdate(_Args);
    }

    public static void InvokeProfileUpdate(ProfileUpdateEventsArgs _Args)
    {
        if (ProfileUpdate != null)
            ProfileUpdate(_Args);
    }

    public static void InvokeLevelEarned(LevelEarnedEventArgs _Args)
    {
        if (LevelEarned != null)
            LevelEarned(_Args);
    }

    public static void InvokeAchievementGot(AchievementGotEventArgs _Args)
    {
        if (AchievementGot != null)
            AchievementGot(_Args);
    }

    public static void InvokeQuestUpdated(QuestUpdatedEventArgs _Args)
    {
        if (QuestUpdated != null)
            QuestUpdated(_Args);
    }

    /// <summary>
    /// Broadcast and ServerMessage are separate events with separate argument types; nothing here
    /// forwards one to the other.
    /// </summary>
    public static void InvokeBroadcast(BroadcastEventArgs _Args)
    {
        if (Broadcast != null)
            Broadcast(_Args);
    }

    public static void InvokeServerMessage(ServerMessageEventArgs _Args)
    {
        if (ServerMessage != null)
            ServerMessage(_Args);
    }

    /// <summary>
    /// GiftReceived and GiftOffer are distinct, so a handler for received gifts does not see
    /// offers.
    /// </summary>
    public static void InvokeGiftReceived(GiftReceivedEventArgs _Args)
    {
        if (GiftReceived != null)
            GiftReceived(_Args);
    }

    public static void InvokeGiftOffer(GiftOfferEventArgs _Args)
    {
        if (GiftOffer != null)
            GiftOffer(_Args);
    }

    public static void InvokeGameInvite(GameInviteEventArgs _Args)
    {
        if (GameInvite != null)
            GameInvite(_Args);
    }

    public static void InvokeFriendStatusChanged(FriendStatusChangedEventArgs _Args)
    {
        if (FriendStatusChanged != null)
            FriendStatusChanged(_Args);
    }

    public static void InvokeBuddyStartedPlaying(BuddyStartedPlayingEventArgs _Args)
    {
        if (BuddyStartedPlaying != null)
            BuddyStartedPlaying(_Args);
    }

    public static void InvokeBuddiesPlayingGame(BuddiesPlayingGameEventArgs _Args)
    {
        if (BuddiesPlayingGame != null)
            BuddiesPlayingGame(_Args);
    }

    /// <summary>
    /// MessageReceive and MessageEnqueue are raised by separate calls, and invoking one does not
    /// invoke the other, so their relative order is whatever order their callers use.
    /// </summary>
    public static void InvokeMessageReceive(MessageReceiveEventArgs _Args)
    {
        if (MessageReceive != null)
            MessageReceive(_Args);
    }

    /// <summary>
    /// Takes MessageReceiveEventArgs, the type MessageReceive carries, so handlers of both events
    /// read the same argument type.
    /// </summary>
    public static void InvokeMessageEnqueue(MessageReceiveEventArgs _Args)
    {
        if (MessageEnqueue != null)
            MessageEnqueue(_Args);
    }

    public static void InvokeFriendshipRequest(FriendshipRequestEventArgs _Args)
    {
        if (FriendshipRequest != null)
            FriendshipRequest(_Args);
    }

    public static void InvokeAcceptedAsBuddy(AcceptedAsBuddyEventArgs _Args)
    {
        if (AcceptedAsBuddy != null)
            AcceptedAsBuddy(_Args);
    }

    public static void InvokePlayerHelp(PlayerHelpEventArgs _Args)
    {
        if (PlayerHelp != null)
            PlayerHelp(_Args);
    }

    public static void InvokeLossbonus(LossbonusEventArgs _Args)
    {
        if (Lossbonus != null)
            Lossbonus(_Args);
    }

    /// <summary>
    /// The Bought events, one per purchase kind, are independent; a listener for any purchase
    /// subscribes to each of BoughtLotteryTickets, BoughtGold, BoughtVip and BoughtChips.
    /// </summary>
    public static void InvokeBoughtLotteryTickets(BoughtLotteryTicketsEventArgs _Args)
    {
        if (BoughtLotteryTickets != null)
            BoughtLotteryTickets(_Args);
    }

    public static void InvokeBoughtGold(BoughtGoldEventArgs _Args)
    {
        if (BoughtGold != null)
            BoughtGold(_Args);
    }

    public static void InvokeBoughtVip(BoughtVipEventArgs _Args)
    {
        if (BoughtVip != null)
            BoughtVip(_Args);
    }

    public static void InvokeBoughtChips(BoughtChipsEventArgs _Args)
    {
        if (BoughtChips != null)
            BoughtChips(_Args);
    }

    /// <summary>
    /// EarnedChips, InviteBonus and ChipsGifted are likewise separate from BoughtChips, each with
    /// its own argument type.
    /// </summary>
    public static void InvokeEarnedChips(EarnedChipsEventArgs _Args)
    {
        if (EarnedChips != null)
            EarnedChips(_Args);
    }

    public static void InvokeInviteBonus(InviteBonusEventArgs _Args)
    {
        if (InviteBonus != null)
            InviteBonus(_Args);
    }

    public static void InvokeChipsGifted(ChipsGiftedEventArgs _Args)
    {
        if (ChipsGifted != null)
            ChipsGifted(_Args);
    }

    /// <summary>
    /// EverydayLottery is unrelated to BoughtLotteryTickets here; each has its own handlers.
    /// </summary>
    public static void InvokeEverydayLottery(EverydayLotteryEventArgs _Args)
    {
        if (EverydayLottery != null)
            EverydayLottery(_Args);
    }

    public static void InvokeFriendOnline(FriendOnlineEventArgs _Args)
    {
        if (FriendOnline != null)
            FriendOnline(_Args);
    }

    public static void InvokeFriendStartedPlaying(FriendStartedPlayingEventArgs _Args)
    {
        if (FriendStartedPlaying != null)
            FriendStartedPlaying(_Args);
    }

    public static void InvokeFriendsPlayingGame(FriendsPlayingGameEventArgs _Args)
    {
        if (FriendsPlayingGame != null)
            FriendsPlayingGame(_Args);
    }

    public static void InvokeNewTableCategoryAvailabe(NewTableCategoryAvailableEventArgs _Args)
    {
        if (NewTableCategoryAvaialbe != null)
            NewTableCategoryAvaialbe(_Args);
    }

    /// <summary>
    /// The only parameter is ChatMessageEventArgs, so whatever a handler needs to tell which table
    /// the line came from has to be inside those args.
    /// </summary>
    public static void InvokeChatMessage(ChatMessageEventArgs _Args)
    {
        if (ChatMessage != null)
            ChatMessage(_Args);
    }

    /// <summary>
    /// GameGiftReceived is apart from GiftReceived above: the two have different argument types and
    /// separate raisers.
    /// </summary>
    public static void InvokeGameGiftReceived(GameGiftReceivedEventArgs _Args)
    {
        if (GameGiftReceived != null)
            GameGiftReceived(_Args);
    }

    public static void InvokeBlackjackPlayerBet(BlackjackPlayerBetEventArgs _Args)
    {
        if (BlackjackPlayerBet != null)
            BlackjackPlayerBet(_Args);
    }

    /// <summary>
    /// Takes no arguments, so handlers learn only that an animation finished, not which view moved.
    /// </summary>
    public static void InvokeMultiviewAnimated()
    {
        if (MultiviewAnimated != null)
            MultiviewAnimated();
    }
}
