/*
 * Keeps three per-account settings for the push-notification dialog: don't-show-again, whether the
 * player enabled notifications, and how many times the dialog was shown. Init reads them from
 * PlayerPrefsController under keys that append Account.instance.ID. Each setter writes the new
 * value back before updating its field. The Can* properties return fixed values.
 */
using UnityEngine;

/// <summary>
/// запрос активирования пушей
/// </summary>
public class EnableNotificaitonInfo
{
    private bool m_DontShow;
    private bool m_PlayerEnableNotifications;
    private int m_ShowTimes;

    private bool m_ShownInSession;

    public EnableNotificaitonInfo() { }

    /// <summary>
    /// Keys are rebuilt from the current account ID on every access, so Account.instance must be
    /// set first.
    /// </summary>
    private string SHOWN_TIMES_KEY
    {
        get
        {
            return Utility.CombineKey("ENABLE_NOTIFICARIONS_DIALOG_SHOW_TIMES_", Account.instance.ID.ToString());
        }
    }

    private string DONT_SHOW_AGAIN_KEY
    {
        get
        {
            return Utility.CombineKey("ENABLE_NOTIFICATIONS_DIALOG_DONT_SHOW_AGAIN_", Account.instance.ID.ToString());
        }
    }

    private string PLAYER_ENBLE_NOTIFICATIONS_KEY
    {
        get
        {
            return Utility.CombineKey("ENABLE_NOTIFICATIONS_OK_", Account.instance.ID.ToString());
        }
    }

    public bool DontShowAgain
    {
        get
        {
            return m_DontShow;
        }

        set
        {
            PlayerPrefsController.SetInt(DONT_SHOW_AGAIN_KEY, value ? 1 : 0);
            m_DontShow = value;
        }
    }

    public bool PlayerEnableNotifications
    {
        get
        {
            return m_PlayerEnableNotifications;
        }

        set
        {
            PlayerPrefsController.SetInt(PLAYER_ENBLE_NOTIFICATIONS_KEY, value ? 1 : 0);
            m_PlayerEnableNotifications = value;
        }
    }

    public int ShownTimes
    {
        get
        {
            return m_ShowTimes;
        }

        set
        {
            PlayerPrefsController.SetInt(SHOWN_TIMES_KEY, value);
            m_ShowTimes = value;
        }
    }

    private bool CanShow
    {
        get
        {
            return false;
        }
    }

    public bool CanShowMainMenu
    {
        get
        {
            return false;
        }
    }

    public bool CanShowAfterDailyBonus
    {
        get
        {
            return false;
        }
    }

    public bool CanRequestTokenAfterLogin
    {
        get
        {
            return true;
        }
    }

    public void Init()
    {
        // Booleans are stored as 1 or 0, and a missing key reads as 0, meaning false or zero
        // shows.
        m_DontShow = PlayerPrefsController.GetInt(DONT_SHOW_AGAIN_KEY, 0) == 1;
        m_PlayerEnableNotifications = PlayerPrefsController.GetInt(PLAYER_ENBLE_NOTIFICATIONS_KEY, 0) == 1;
        m_ShowTimes = PlayerPrefsController.GetInt(SHOWN_TIMES_KEY, 0);

        // The session flag lives only in memory and is reset by each Init.
        m_ShownInSession = false;
    }

    public void DialogShown()
    {
        // Goes through the ShownTimes setter, so the new count is written to storage.
        ShownTimes++;
        m_ShownInSession = true;
    }
}
