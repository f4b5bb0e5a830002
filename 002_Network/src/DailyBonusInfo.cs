/*
 * Turns a DAILY_BONUS XML element into absolute available and expiry times plus a flat prize list.
 * Each PRIZES group tags its PRIZE children with the group's LEVEL, and Level ends up as the
 * lowest group LEVEL, never above MaxLevel. Winner and NextPrize then pick from that list by the
 * Happened flag and by CurrentLevel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

/// <summary>
/// Информация о событии Ежедневный бонус в конфиге
/// </summary>
public class DailyBonusInfo
{
    /// <summary>
    /// Дата/Время в которое нужно показать ДБ
    /// </summary>
    public readonly DateTime Available;

    /// <summary>
    /// Дата/Время в которое устаревает ДБ
    /// </summary>
    public readonly DateTime Expires;

    /// <summary>
    /// уровень, выпавшего следующего приза
    /// </summary>
    public readonly int Level;

    public readonly int MaxLevel;
    public readonly int CurrentLevel;

    /// <summary>
    /// Призы, участвующие в колесе. Порядок по возрастанию уровня призов
    /// </summary>
    public readonly Prize[] Prizes;

    public readonly string DailyBonusType;

    public DailyBonusInfo(XElement _DailyBonus)
    {
        if (_DailyBonus == null)
        {
            throw new ArgumentNullException("Error in XML-response format: Node DAILY_BONUS not found");
        }

        // The server sends millisecond offsets, which are added to HWUtils.getTime(). Example:
        // 90000 ms after 12:00:00 gives 12:01:30.
        Available = HWUtils.getTime() + TimeSpan.FromMilliseconds(_DailyBonus.GetDoubleAttr("MILLIS_TILL_AVAILABLE"));
        Expires = HWUtils.getTime() + TimeSpan.FromMilliseconds(_DailyBonus.GetDoubleAttr("MILLIS_TILL_EXPIRED"));
        MaxLevel = _DailyBonus.GetIntAttr("MAX_LEVEL", 1);
        DailyBonusType = _DailyBonus.GetStrAttr("TYPE", string.Empty);
        CurrentLevel = _DailyBonus.GetIntAttr("CURRENT_LEVEL", 1);
        Level = MaxLevel;
        List<Prize> prizes = new List<Prize>();
        foreach (var prizesElement in _DailyBonus.SelectElements("PRIZES"))
        {
            // A group without LEVEL takes the running minimum as its level. Example: MaxLevel 5
            // with groups LEVEL 4 and 2 leaves Level at 2, with prizes tagged 4 and 2.
            int prizesLevel = prizesElement.GetIntAttr("LEVEL", Level);
            Level = UnityEngine.Mathf.Min(prizesElement.GetIntAttr("LEVEL", Level), Level);
            foreach (XElement prizeElement in prizesElement.SelectElements("PRIZE"))
            {
                prizes.Add(new Prize(prizeElement, prizesLevel));
            }
        }
        Prizes = prizes.ToArray();
    }

    public bool IsAvailable
    {
        get { return Available < DateTime.Now; }
    }

    public Prize Winner
    {
        // First throws InvalidOperationException if no prize has Happened. NextPrize does the same
        // when no prize matches CurrentLevel.
        get { return new List<Prize>(Prizes).First(p => p.Happened); }
    }

    public Prize NextPrize
    {
        get { return new List<Prize>(Prizes).First(p => p.Level == CurrentLevel); }
    }

    public override string ToString()
    {
        return "DailyBonusInfo" + "\nAvailable: " + Available + "\nExpires: " + Expires + "\nLevel: " + Level + "\nPrizes:\n" +
               string.Join("\n", new List<Prize>(Prizes).Select(p => p.ToString()).ToArray());
    }

    /// <summary>
    /// Before the bonus opens this points at Available; afterwards it points at Expires.
    /// </summary>
    public DateTime Notification { get { return IsAvailable ? Expires : Available; } }

    public class Prize
    {
        public readonly bool Happened;
        public readonly string Id;
        public readonly bool Border;
        public readonly string Type;
        public readonly string CaptionBig;
        public readonly string CaptionSmall;
        public readonly int Quantity;
        public readonly int Level;

        public Prize(XElement _PrizeNode, int _Level)
        {
            Happened = _PrizeNode.GetBoolAttr("HAPPENED");
            Id = _PrizeNode.GetStrAttr("ICON_ID");
            Border = _PrizeNode.GetBoolAttr("BORDER");
            // Lower-cased so the type checks below can compare against lowercase literals.
            Type = _PrizeNode.GetStrAttr("TYPE").ToLowerInvariant();
            CaptionSmall = _PrizeNode.GetStrAttr("CAPTION_SMALL", string.Empty);
            CaptionBig = _PrizeNode.GetStrAttr("CAPTION_BIG", string.Empty);
            Quantity = _PrizeNode.GetIntAttr("QUANTITY");
            Level = _Level;
        }

        public bool IsGift
        {
            // A prize of type gift or property counts as a gift unless its shop item is a
            // property. A property prize with no matching shop item is therefore treated as a
            // gift.
            get { return IsGiftOrProperty && !IsProperty; }
        }

        public bool IsProperty
        {
            get
            {
                if (!IsGiftOrProperty)
                {
                    return false;
                }
                // Needs ShopManager to be filled, which Connector does on login. A missing item
                // logs a warning and yields false.
                ShopItem item = ShopManager.instance.GetItemByTypeID(Id);
                if (item != null)
                {
                    return item.IsProperty;
                }

                Print.LogWarning("Couldn't find shop item for id " + Id);
                return false;
            }
        }

        private bool IsGiftOrProperty
        {
            get { return Type == "gift" || Type == "property"; }
        }
    }
}
