using System;
using UnityEngine;

/// <summary>
/// The general settings page: a switch per account option (sounds, vibration, gifts, friends'
/// online statuses, and multiview and the VIP skin where they apply). Each switch stores its value
/// at once.
/// </summary>
public class UISettingsGeneral : UINode
{
    private float m_RowY;

    public static UISettingsGeneral Create(UINode _Parent, string _ID, Rect _Rect)
    {
        UISettingsGeneral node = UITools.CreateObject<UISettingsGeneral>(_Parent, _ID);
        node.Create(_Rect);
        return node;
    }

    public override void Create(Rect _Rect)
    {
        base.Create(_Rect);
        m_RowY = 20f;
        Account account = Account.instance;

        AddRow("sounds", "SETTINGS_SOUNDS", MutualPlayerPrefs.GetVolume(1f) > 0f, _Value => MutualPlayerPrefs.SetVolume(_Value ? 1f : 0f));
        AddRow("vibration", "SETTINGS_VIBRATION", account.EnableVibration, _Value => account.EnableVibration = _Value);
        AddRow("gifts", "SETTINGS_GIFTS", account.EnableGifts, _Value => account.EnableGifts = _Value);
        AddRow("online_statuses", "SETTINGS_FRIENDS_ONLINE_STATUSES", account.EnableFriendsOnlineStatuses, _Value => account.EnableFriendsOnlineStatuses = _Value);
        if (AppConfig.SUPPORT_MULTIVIEW)
            AddRow("multiview", "SETTINGS_MULTIVIEW", account.EnableMultiview, _Value => account.EnableMultiview = _Value);
        if (account.EnableVip)
            AddRow("vip_skin", "SETTINGS_VIP_SKIN", account.EnableVipSkin, _Value => account.EnableVipSkin = _Value);
    }

    private void AddRow(string _ID, string _LabelKey, bool _Value, Action<bool> _Changed)
    {
        UIUtils.CreateSettingsRow(this, _ID, m_RowY, _LabelKey, _Value, _Changed);
        m_RowY += UIUtils.SETTINGS_ROW_HEIGHT;
    }
}
