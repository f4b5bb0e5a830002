using System;
using UnityEngine;

/// <summary>
/// Content of the marathon bonus dialog: a title and one card per day of the bonus. Tapping
/// today's card hands it to _Close, which flies it off and closes the dialog.
/// </summary>
public class UIMarathonBonus : UINode
{
    private const float TITLE_HEIGHT = 80f;
    private const float CARD_SPACING = 10f;

    /// <summary>
    /// How many days of the marathon the dialog shows.
    /// </summary>
    public static int DaysToShowCount
    {
        get { return 5; }
    }

    public static UIMarathonBonus Create(UINode _Group, string _ID, Rect _Rect, Action<UIMarathonBonusItem> _Close)
    {
        UIMarathonBonus node = UITools.CreateObject<UIMarathonBonus>(_Group, _ID);
        node.Create(_Rect, _Close);
        return node;
    }

    private void Create(Rect _Rect, Action<UIMarathonBonusItem> _Close)
    {
        base.Create(_Rect);

        UIText.Create(this, "title", new Rect(0f, 0f, _Rect.width, TITLE_HEIGHT), Language.Get("DAILY_BONUS_MARAPHON_TITLE"), UIRender.GetStyle("dialog_title"));

        DailyBonusInfo info = Account.instance.DailyBonusInfo;
        int count = Mathf.Min(DaysToShowCount, info.Prizes.Length);
        float cardWidth = (_Rect.width - CARD_SPACING * (count + 1)) / Mathf.Max(count, 1);
        for (int i = 0; i < count; i++)
        {
            UIMarathonBonusItem card = null;
            Rect cardRect = new Rect(CARD_SPACING + i * (cardWidth + CARD_SPACING), TITLE_HEIGHT, cardWidth, _Rect.height - TITLE_HEIGHT - CARD_SPACING);
            // The delay staggers the cards' reveal from left to right.
            card = UIMarathonBonusItem.Create(this, "day_" + i, cardRect, new MarathonBonusItem(info, info.Prizes[i]), () => _Close(card), null, null, 0.1f * i);
        }
    }
}
