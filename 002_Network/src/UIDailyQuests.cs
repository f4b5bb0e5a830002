/*
 * Shows the daily quest list under a title and keeps it current. Create draws the title, builds
 * the rows, and subscribes to the quest manager's static update event. The page unsubscribes again
 * when it is removed, so a closed page is no longer reachable from that event. Each update throws
 * away the whole rows container and rebuilds it from DailyQuestManager.Quests, so rows never need
 * to be patched one by one.
 */
using System;
using UnityEngine;

/// <summary>
/// The daily quests page: one row per quest with its task, progress and reward. A finished quest
/// offers its claim (CLAIMQUESTREWARD); an unfinished one a "go" button that closes the page and
/// jumps to where the quest is played. Rows follow the quests' updates while the page is open.
/// </summary>
public class UIDailyQuests : UINode
{
    private const float ROW_HEIGHT = 90f;
    private const float BUTTON_WIDTH = 200f;

    private Action m_Close;
    private UINode m_Rows;

    public static UIDailyQuests Create(UINode _Group, string _ID, Rect _Rect, Action _Close)
    {
        UIDailyQuests node = UITools.CreateObject<UIDailyQuests>(_Group, _ID);
        node.Create(_Rect, _Close);
        return node;
    }

    private void Create(Rect _Rect, Action _Close)
    {
        base.Create(_Rect);
        m_Close = _Close;

        UIText.Create(this, "title", new Rect(0f, 0f, _Rect.width, ROW_HEIGHT), Language.Get("DAILY_QUESTS_TITLE"), UIRender.GetStyle("dialog_title"));
        CreateRows();

        DailyQuestManager.OnUpdateQuest += OnUpdateQuest;
        // Without this the static event would keep calling into a page that has already been
        // removed.
        OnRemove += _Node => DailyQuestManager.OnUpdateQuest -= OnUpdateQuest;
    }

    private void OnUpdateQuest(QuestUpdatedEventArgs _Args)
    {
        // An update can still arrive for a node that is already gone, and then there is nothing to
        // redraw.
        if (this.IsNULL())
            return;

        CreateRows();
    }

    private void CreateRows()
    {
        // Removing the old container first avoids two "rows" children stacking on top of each
        // other after a rebuild.
        if (m_Rows.IsNotNULL())
            m_Rows.Remove();

        // The rows area starts below the 90-unit title and takes the rest of the page's height.
        m_Rows = UINode.Create(this, "rows", new Rect(0f, ROW_HEIGHT, RectInLCS.width, RectInLCS.height - ROW_HEIGHT));
        if (DailyQuestManager.QuestsCount == 0)
        {
            UIText.Create(m_Rows, "empty", new Rect(0f, 0f, RectInLCS.width, ROW_HEIGHT), Language.Get("DAILY_QUESTS_EMPTY"), UIRender.GetStyle("menu_message_label"));
            return;
        }

        // Rows stack every 90 units, so the third quest sits at y = 180 within the rows area.
        float y = 0f;
        foreach (QuestInfo quest in DailyQuestManager.Quests)
        {
            CreateRow(quest, y);
            y += ROW_HEIGHT;
        }
    }

    private void CreateRow(QuestInfo _Quest, float _Y)
    {
        // The text takes the width left after the 200-unit button and a 20-unit margin.
        float textWidth = RectInLCS.width - BUTTON_WIDTH - 20f;
        // Money progress is shown as currency strings and other progress as plain numbers, for
        // example "3 / 5".
        string progress = _Quest.ProgressIsMoney
            ? Utility.ToDisplayCurrencyString(_Quest.CurrentProgress) + " / " + Utility.ToDisplayCurrencyString(_Quest.RequiredProgress)
            : _Quest.CurrentProgress + " / " + _Quest.RequiredProgress;
        UIText.Create(m_Rows, "quest_" + _Quest.ID, new Rect(10f, _Y, textWidth, ROW_HEIGHT),
            _Quest.Description + "\n" + progress + "   " + RewardText(_Quest), UIRender.GetStyle("dialog_notification_label"));

        Rect buttonRect = new Rect(RectInLCS.width - BUTTON_WIDTH - 10f, _Y + 10f, BUTTON_WIDTH, ROW_HEIGHT - 20f);
        // The ID is copied so that the button callbacks capture this quest's value.
        ulong id = _Quest.ID;
        // Claimed is tested before Done, so a finished quest that has been claimed shows a label
        // instead of a second claim button.
        if (_Quest.Claimed)
        {
            UIText.Create(m_Rows, "claimed_" + id, buttonRect, Language.Get("DAILY_QUESTS_CLAIMED"), UIRender.GetStyle("dialog_notification_label"));
        }
        else if (_Quest.Done)
        {
            UIButton.Create(m_Rows, "claim_" + id, buttonRect, Language.Get("DAILY_QUESTS_CLAIM"), UIContentButton.ButtonType.Positive.ToStyle(),
                () => DailyQuestManager.ClaimReward(id));
        }
        else
        {
            UIButton.Create(m_Rows, "go_" + id, buttonRect, Language.Get("DAILY_QUESTS_GO"), UIContentButton.ButtonType.Neutral.ToStyle(), () =>
            {
                // The page closes before the jump, so the target screen is not opened underneath
                // it.
                if (m_Close != null)
                    m_Close();
                DailyQuestManager.JumpToQuest(id);
            });
        }
    }

    /// <summary>
    /// The quest's reward: chips, coins and tickets it pays, those that are not zero.
    /// </summary>
    private static string RewardText(QuestInfo _Quest)
    {
        // Each nonzero part adds a trailing space. Trim drops the last one: chips 500 and tickets
        // 2 with no coins gives "500 " followed by the tickets text. All three zero gives an empty
        // string.
        string reward = string.Empty;
        if (_Quest.RewardChips > 0)
            reward += Utility.ToDisplayCurrencyString(_Quest.RewardChips) + " ";
        if (_Quest.RewardGold > 0)
            reward += Utility.StringFormat(Language.Get("STORE_COINS_PRICE"), _Quest.RewardGold) + " ";
        if (_Quest.RewardTickets > 0)
            reward += Utility.StringFormat(Language.Get("STORE_TICKETS_QUANTITY"), _Quest.RewardTickets);
        return reward.Trim();
    }
}
