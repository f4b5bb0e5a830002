/*
 * Holds the current daily quest list as static state, filled by Init. From that list it derives
 * counts, claims rewards through the game client, and routes a quest's jump destination to a game,
 * table or window. Quest progress pushed by the server arrives through EventSink.QuestUpdated,
 * which the static constructor subscribes to. The handler merges that progress into the stored
 * QuestInfo and re-raises it through OnUpdateQuest. A successful claim sets Claimed on the same
 * stored object and raises the same event. BlinkButton is a coroutine that animates an icon's
 * alpha from fixed keyframes, then leaves the icon shown only while unclaimed quests remain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Network;
using Network.Packets;
using UnityEngine;

/// <summary>
/// Daily quest manager.
/// </summary>
public static class DailyQuestManager
{
    #region Members

    /// <summary>
    /// Invokes after the quest is updated.
    /// </summary>
    public static event Action<QuestUpdatedEventArgs> OnUpdateQuest;

    /// <summary>
    /// Stays null until Init runs. The count properties report 0 while it is null.
    /// </summary>
    private static List<QuestInfo> m_CurrentQuests = null;

    #endregion

    #region Properties

    /// <summary>
    /// Gets the number of incomplete quests.
    /// </summary>
    public static int IncompleteQuests
    {
        get
        {
            return m_CurrentQuests == null ? 0 : m_CurrentQuests.Count(qi => !qi.Done);
        }
    }

    /// <summary>
    /// Gets the number of completed unclaimed quests.
    /// </summary>
    public static int UnclaimedQuests
    {
        get
        {
            return m_CurrentQuests == null ? 0 : m_CurrentQuests.Count(qi => qi.Done && !qi.Claimed);
        }
    }

    /// <summary>
    /// Gets the total number of quests.
    /// </summary>
    public static int QuestsCount
    {
        get
        {
            return m_CurrentQuests == null ? 0 : m_CurrentQuests.Count();
        }
    }

    /// <summary>
    /// Quests are supported on server?
    /// </summary>
    public static bool QuestsSupported
    {
        get
        {
            // Quests count as supported only when the remote flag is on and Init supplied at least
            // one quest.
            return RemoteConfig.DailyQuestsAvaliable && QuestsCount > 0;
        }
    }

    public static QuestInfo[] Quests
    {
        get
        {
            // Requires Init to have run, because the list is read with no null check. It returns a
            // copy, so resizing the array does not change the stored list.
            return m_CurrentQuests.ToArray();
        }
    }

    #endregion

    #region Constructor

    static DailyQuestManager()
    {
        // Subscribed once for the life of the type. Updates for IDs not in the current list are
        // ignored by the handler.
        EventSink.QuestUpdated += EventSink_QuestUpdated;
    }

    #endregion

    #region Functions

    public static void Init(QuestInfo[] _quests)
    {
        if (m_CurrentQuests != null)
        {
            m_CurrentQuests.Clear();
        }

        // The stored list becomes a new List built from _quests. A null _quests makes ToList
        // throw.
        m_CurrentQuests = _quests.ToList();
    }

    /// <summary>
    /// Request to server obtain Quest reward.
    /// </summary>
    public static void ClaimReward(ulong _QuestId)
    {
        GameClient.instance.Send(new ClaimQuestReward
        ( 
            _QuestId: _QuestId
            , _Success: () =>
            {
                // The quest is looked up when the response arrives. If it is no longer in the list
                // by then, nothing is marked or raised.
                QuestInfo quest = GetFullQuestInfo(_QuestId);
                if (quest != null)
                {
                    quest.Claimed = true;
                    InvokeUpdateQuest(quest);
                }
            }
            , _Failed: errorStr => Print.LogError("DailyQuestManager. Failed GetQuestReward. " + errorStr)
        ));
    }

    /// <summary>
    /// Carry out the actions described in the server settings.
    /// </summary>
    public static void JumpToQuest(ulong _QuestId)
    {
        QuestInfo quest = GetFullQuestInfo(_QuestId);
        if (quest == null)
        {
            return;
        }

        // If current single Table is one of the destinations in daily Quest jumping list, jump to it.
        if(quest.JumpDestination.EndsWith("_DESK"))
        {
            // The trailing "_DESK" is cut off to get a game name. For example, "POKER_COMMON_DESK"
            // asks for "POKER_COMMON". If no game matches, execution falls through to the switch
            // below.
            GameInfo gameInfo = Account.instance.GetInfoByGameName(quest.JumpDestination.Substring(0, quest.JumpDestination.LastIndexOf("_DESK")));
            if(gameInfo != null)
            {
                PlayInGame(gameInfo.ID, true);
                return;
            }
        }

        // Destinations not listed here, and not resolved above, do nothing.
        switch (quest.JumpDestination)
        {
            case "POKER_COMMON_DESK":
                PlayPokerRegularTable();
                break;

            case "POKER_SO_DESK":
                PlayPokerShootout();
                break;

            case "POKER_SNG_DESK":
                PlayPokerSitnGo();
                break;

            case "PROFILE_WINDOW":
                OpenProfile();
                break;

            case "SCRATCH_WINDOW":
                OpenLottery();
                break;

            case "VIDEO_OFFERS_WINDOW":
                OpenVideoOffers();
                break;
        }
    }

    public static QuestInfo GetFullQuestInfo(ulong _QuestId)
    {
        // Returns the first quest with a matching ID. It returns null when Init has not run or the
        // ID is absent.
        return m_CurrentQuests != null ? m_CurrentQuests.FirstOrDefault(qi => qi.ID == _QuestId) : null;
    }

    public static IEnumerator BlinkButton(UINode _icon, float _start, float _end)
    {
        _icon.gameObject.SetActive(true);

        // Keys are seconds and values are alpha. Time must stay within 0–3.75, or the Last/First
        // searches below find no key and throw.
        var animationTimer = new Dictionary<float, float>
        {
            { 0, 0 },
            { 0.25f, 1 },
            { 0.5f, 1 },
            { 0.75f, 0 },
            { 1f, 1 },
            { 1.75f, 1 },
            { 2f, 0 },
            { 2.25f, 1 },
            { 2.5f, 0 },
            { 2.75f, 1 },
            { 3.5f, 1 },
            { 3.75f, 0 },
        };

        float time = _start;
        while (time < _end)
        {
            yield return new WaitForEndOfFrame();

            // Stops the animation early if the icon has been destroyed while waiting a frame.
            if (_icon.IsNULL())
            {
                yield break;
            }

            // Clamping lets time reach _end exactly, which ends the loop after the final keyframe
            // value is applied.
            time = Mathf.Clamp(time + Time.deltaTime, _start, _end);

            float leftNearestKey = animationTimer.Keys.Last(k => k <= time);
            float rightNearestKey = animationTimer.Keys.First(k => k >= time);

            // Linear blend between the surrounding keyframes. Example: at time 0.6, left is 0.5
            // (alpha 1) and right is 0.75 (alpha 0), so t = 0.4 and alpha = 0.6.
            float alpha = leftNearestKey == rightNearestKey ? animationTimer[leftNearestKey] : Mathf.Lerp(animationTimer[leftNearestKey], animationTimer[rightNearestKey], (time - leftNearestKey) / (rightNearestKey - leftNearestKey));
            _icon.Alpha = alpha;
        }
        
        // After blinking, the icon stays visible only while at least one completed quest is
        // unclaimed.
        _icon.Alpha = UnclaimedQuests > 0 ? 1 : 0;
        _icon.gameObject.SetActive(UnclaimedQuests > 0);
    }
    #endregion

    #region Event Handlers

    private static void EventSink_QuestUpdated(QuestUpdatedEventArgs _Args)
    {
        QuestInfo quest = GetFullQuestInfo(_Args.Quest.ID);
        if (quest == null)
        {
            return;
        }

        // Progress is merged into the stored object, so references already held by listeners see
        // the new values.
        quest.UpdateProgress(_Args.Quest);
        InvokeUpdateQuest(quest);
    }

    #endregion

    #region Private Members

    /// <summary>
    /// Called if the Quest is data updated.
    /// </summary>
    private static void InvokeUpdateQuest(QuestInfo _Quest)
    {
        // Invokes after the quest is updated.
        if (OnUpdateQuest != null)
        {
            OnUpdateQuest(new QuestUpdatedEventArgs(false, _Quest));
        }
    }

    #region Destination jumping
    /// <summary>
    /// Plays the poker regular table.
    /// </summary>
    /// <param name="_Confirmation">Confirmation.</param>
    /// <param name="_DialogTitle">Dialog title.</param>
    /// <param name="_DialogText">Dialog text.</param>
    private static void PlayPokerRegularTable(bool _Confirmation, string _DialogTitle, string _DialogText)
    {
        // All three poker destinations end in PlayInGame with GameID.POKER.
        PlayInGame(GameID.POKER, _Confirmation, _DialogTitle, _DialogText);
    }

    private static void PlayTournamentTable(bool _SitnGo, bool _Confirmation, string _DialogTitle, string _DialogText)
    {
        PlayInGame(GameID.POKER, _Confirmation, _DialogTitle, _DialogText);
    }

    private static void OpenProfile()
    {
        MenuProfile.Instantiate();
    }

    private static void OpenLottery()
    {
        // Both outcomes remove the processing UI. A failure still opens the lottery dialog,
        // passing null.
        GameClient.instance.Send(new SeeLotteryTicket(
            _Success: (LotteryDesc _Lottery) =>
            {
                UIProcessing.DestroyInstance();
                UIDialogLottery.Instantiate(_Lottery);
            },
            _Failed: (string _Error) =>
            {
                UIProcessing.DestroyInstance();
                UIDialogLottery.Instantiate(null);
            }));
    }

    private static void OpenVideoOffers()
    {
        // Chip offers take priority over coin offers. With neither, no store opens.
        if(OffersManager.HasOffers(StoreItem.ItemType.Chips))
        {
            MenuStore.Instantiate(UIStore.PageType.Chips, StoreItem.SelectItemByID("FREE_ITEM_CHIPS"));
        }
        else if (OffersManager.HasOffers(StoreItem.ItemType.Coins))
        {
            MenuStore.Instantiate(UIStore.PageType.Coins, StoreItem.SelectItemByID("FREE_ITEM_COINS"));
        }
    }

    private static void PlayInGame(GameID _GameID, bool _Confirmation = false, string _DialogTitle = "WARNING_LEAVE_TABLE_TITLE", string _DialogText = "WARNING_LEAVE_TABLE_QUEST_BODY")
    {
        // When the target game is the running app, it switches to an existing table, or starts
        // PlayNow with a fallback to the main menu.
        if (AppConfig.GAME_ID == _GameID)
        {
            if (!TableManager.instance.SwitchViewToAnyPlayingTable())
            {
                TableManager.instance.PlayNow(() => MenuMain.Instantiate(), true);
            }
        }
        else
        {
            if (_Confirmation)
            {
                var tables = TableManager.instance.GetPlayingTables();
                if (tables != null)
                {
                    var table = tables.FirstOrDefault();
                    if (table.IsNotNULL())
                    {
                        // The leave dialog is shown only when the player is seated, not
                        // spectating. The other app opens in the quit callback, after the table is
                        // left.
                        table.QuitToMenu(false, _Confirmation && !table.Session.Spectate, _DialogTitle, _DialogText,
                            ()=>ExternalApp.Open(_GameID, ExternalApp.Location.DAILY_QUESTS));
                        return;
                    }
                }
            }

            // Reached when no confirmation is asked for or no playing table is found.
            ExternalApp.Open(_GameID, ExternalApp.Location.DAILY_QUESTS);
        }
    }

    private static void PlayPokerRegularTable()
    {
        PlayPokerRegularTable(true, "WARNING_LEAVE_TABLE_TITLE", "WARNING_LEAVE_TABLE_QUEST_BODY");
    }

    private static void PlayPokerSitnGo()
    {
        PlayTournamentTable(true, true, "WARNING_LEAVE_TABLE_TITLE", "WARNING_LEAVE_TABLE_QUEST_BODY");
    }

    private static void PlayPokerShootout()
    {
        PlayTournamentTable(false, true, "WARNING_LEAVE_TABLE_TITLE", "WARNING_LEAVE_TABLE_QUEST_BODY");
    }

    #endregion
    #endregion
}
