using System;
using UnityEngine;

/// <summary>
/// The general settings page: a switch per account option (sounds, vibration, gifts, friends'
/// online statuses, and multiview and the VIP skin where they apply). Each switch stores its value
/// at once.
/// </summary>
public class UISettingsGeneral : UINode
{
    private const float ROW_HEIGHT = 60f;
    private const float TOGGLE_WIDTH = 144f;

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
        float width = RectInLCS.width;
        UIText.Create(this, _ID + "_label", new Rect(20f, m_RowY, width - TOGGLE_WIDTH - 60f, ROW_HEIGHT), Language.Get(_LabelKey), UIRender.GetStyle("settings_param_label"));
        UINode area = UINode.Create(this, _ID, new Rect(width - TOGGLE_WIDTH - 20f, m_RowY + 8f, TOGGLE_WIDTH, 44f));
        UIUtils.CreateToggle(area, area.RectInLCS, _Value, _NewValue =>
        {
            _Changed(_NewValue);
            return true;
        });
        m_RowY += ROW_HEIGHT;
    }
}
