using System;
using System.Globalization;

/// <summary>
/// When the daily (marathon) bonus dialog may open by itself: the server's bonus info says a
/// bonus is open, the dialog has not been opened for it yet, and it was not claimed since it
/// opened (the claim time is kept per account, so a stale info after a claim shows nothing).
/// </summary>
public class MarathonDailyBonus
{
    private DateTime m_ClaimTime = DateTime.MinValue;

    private string CLAIM_TIME_KEY
    {
        get { return Utility.CombineKey("MARATHON_DAILY_BONUS_CLAIM_TIME_", Account.instance.ID.ToString()); }
    }

    /// <summary>
    /// Set when the dialog was opened while a bonus could be claimed; cleared by the claim.
    /// </summary>
    public bool ShownWhenAvailable { get; set; }

    public bool CanShow
    {
        get
        {
            DailyBonusInfo info = Account.instance.DailyBonusInfo;
            return !RemoteConfig.DailyBonusUnavailable && info != null && info.IsAvailable && !ShownWhenAvailable && m_ClaimTime < info.Available;
        }
    }

    /// <summary>
    /// The prize of the current day, or null when the info has none.
    /// </summary>
    public DailyBonusInfo.Prize CurrentDayPrize
    {
        get
        {
            DailyBonusInfo info = Account.instance.DailyBonusInfo;
            return info == null ? null : Array.Find(info.Prizes, _Prize => _Prize.Level == info.CurrentLevel);
        }
    }

    /// <summary>
    /// Whole seconds until the bonus opens, or while it is open until it expires.
    /// </summary>
    public int LeftTime
    {
        get
        {
            DailyBonusInfo info = Account.instance.DailyBonusInfo;
            return info == null ? 0 : Math.Max(0, (int)(info.Notification - DateTime.Now).TotalSeconds);
        }
    }

    /// <summary>
    /// Must run after login, since the key includes the account ID.
    /// </summary>
    public void Init()
    {
        ShownWhenAvailable = false;
        long ticks;
        m_ClaimTime = long.TryParse(PlayerPrefsController.GetString(CLAIM_TIME_KEY, string.Empty), NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks) ? new DateTime(ticks) : DateTime.MinValue;
    }

    public void SaveClaimTime()
    {
        m_ClaimTime = DateTime.Now;
        PlayerPrefsController.SetString(CLAIM_TIME_KEY, m_ClaimTime.Ticks.ToString(CultureInfo.InvariantCulture));
    }
}
