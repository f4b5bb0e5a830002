/*
 * Decides when to offer a reward for social login, per account. Init loads a session count and a
 * shown flag from PlayerPrefs under keys combined with the account ID. IncreaseLoginCounter counts
 * sessions until the reward is shown, and Shown records that it was. The setters write through to
 * PlayerPrefs.
 */
using UnityEngine;

public class SocialLoginRewardInfo
{
    private bool m_Shown;
    private int m_SessionCount;

    private string SESSION_COUNT { get { return Utility.CombineKey("SOCIAL_LOGIN_REWARD_SESSION_COUNT", Account.instance.ID.ToString()); } }
    private string SHOWN { get { return Utility.CombineKey("SOCIAL_LOGIN_REWARD_SHOWN", Account.instance.ID.ToString()); } }

    public bool CanShow
    {
        get
        {
            // Besides the shown flag and the remote switch, this needs a Facebook login with the
            // registration bonus flag and a count of at least 2, so the offer can appear from the
            // second counted session.
            return IsShown == false
                && RemoteConfig.SocialLoginRewardEnabled
                && SocialManager.Instance != null
                && SocialManager.Instance.AccountType == AccountType.Facebook
                && Account.instance.HasFbRegBonus
                && SessionCount >= 2;
        }
    }

    public SocialLoginRewardInfo()
    {

    }

    private int SessionCount
    {
        get { return m_SessionCount; }
        set
        {
            PlayerPrefsController.SetInt(SESSION_COUNT, value);
            m_SessionCount = value;
        }
    }

    private bool IsShown
    {
        get { return m_Shown; }
        set
        {
            PlayerPrefsController.SetInt(SHOWN, value ? 1 : 0);
            m_Shown = value;
        }
    }

    public void Init()
    {
        m_SessionCount = PlayerPrefsController.GetInt(SESSION_COUNT, 0);
        m_Shown = PlayerPrefsController.GetInt(SHOWN, 0) == 1;
    }

    public void IncreaseLoginCounter()
    {
        if (IsShown)
            return;
        if (RemoteConfig.SocialLoginRewardEnabled == false)
            return;

        // Stops counting at int.MaxValue, so the increment cannot overflow.
        if (SessionCount < int.MaxValue)
            SessionCount += 1;
    }

    public void Shown()
    {
        IsShown = true;
    }
}
