using System;

/// <summary>
/// One day card of the marathon bonus: a prize of the daily bonus info seen from today. Days
/// before the current level are collected; the current level is today's prize while the bonus is
/// open, otherwise the next one, with the time until it opens.
/// </summary>
public class MarathonBonusItem
{
    private readonly DailyBonusInfo.Prize m_Prize;

    public MarathonBonusItem(DailyBonusInfo _Info, DailyBonusInfo.Prize _Prize)
    {
        m_Prize = _Prize;
        IsCurrent = _Info.IsAvailable && _Prize.Level == _Info.CurrentLevel;
        IsPrevious = _Prize.Level < _Info.CurrentLevel;
        LeftTime = !_Info.IsAvailable && _Prize.Level == _Info.CurrentLevel ? Math.Max(0d, (_Info.Available - DateTime.Now).TotalSeconds) : 0d;
    }

    public string Id { get { return m_Prize.Id; } }
    public string Type { get { return m_Prize.Type; } }
    public string CaptionBig { get { return m_Prize.CaptionBig; } }
    public int DayNumber { get { return m_Prize.Level; } }
    public bool IsGift { get { return m_Prize.IsGift; } }
    public bool IsProperty { get { return m_Prize.IsProperty; } }
    /// <summary>
    /// A card that only advertises the bonus ("adv" prizes), with no amount.
    /// </summary>
    public bool IsAdv { get { return m_Prize.Type == "adv"; } }
    public bool IsCurrent { get; private set; }
    public bool IsPrevious { get; private set; }
    /// <summary>
    /// Seconds until this day's prize opens; 0 for the other days.
    /// </summary>
    public double LeftTime { get; private set; }
}
