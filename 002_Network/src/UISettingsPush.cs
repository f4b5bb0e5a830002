/*
 * Shows a loader over the whole page while GetSettings asks the server for this player's push
 * settings, then replaces it with one toggle row per setting, or with the error text. Each toggle
 * writes its new value into the shared m_Settings object and sends that whole object back with
 * UpdateSettings. Every request therefore carries all five settings as last changed on this page.
 */
using System;
using Network.Packets;
using UnityEngine;

/// <summary>
/// The push settings page: which notifications the server sends this player. The page loads them
/// (GETSETTINGS) and sends every change back (UPDATESETTINGS).
/// </summary>
public class UISettingsPush : UINode
{
    private PushSettings m_Settings;
    private float m_RowY;

    public static UISettingsPush Create(UINode _Parent, string _ID, Rect _Rect)
    {
        UISettingsPush node = UITools.CreateObject<UISettingsPush>(_Parent, _ID);
        node.Create(_Rect);
        return node;
    }

    public override void Create(Rect _Rect)
    {
        base.Create(_Rect);
        UINode loader = UILoader.Create(this, "loader", new Rect(0f, 0f, _Rect.width, _Rect.height));
        GameClient.instance.Send(new GetSettings(_Settings =>
        {
            // The reply can come after the page has been removed, so both callbacks check this
            // with IsNULL before touching the loader or adding children.
            if (this.IsNULL())
                return;
            loader.Remove();
            // m_Settings must be set before CreateRows, which reads its current values and whose
            // rows write back into it.
            m_Settings = _Settings;
            CreateRows();
        }, _Error =>
        {
            if (this.IsNULL())
                return;
            loader.Remove();
            UIText.Create(this, "error", new Rect(0f, 0f, RectInLCS.width, RectInLCS.height), _Error, UIRender.GetStyle("menu_message_label"));
        }));
    }

    private void CreateRows()
    {
        // Rows start 20 units down, and each AddRow moves m_RowY down by SETTINGS_ROW_HEIGHT, so
        // the call order here is the order on screen.
        m_RowY = 20f;
        AddRow("daily_bonus", "SETTINGS_PUSH_DAILY_BONUS", m_Settings.ReceiveDailyBonus, _Value => m_Settings.ReceiveDailyBonus = _Value);
        AddRow("friends", "SETTINGS_PUSH_FRIENDS", m_Settings.ReceiveFriendsActivity, _Value => m_Settings.ReceiveFriendsActivity = _Value);
        AddRow("messages", "SETTINGS_PUSH_MESSAGES", m_Settings.ReceiveMessages, _Value => m_Settings.ReceiveMessages = _Value);
        AddRow("gifts", "SETTINGS_PUSH_GIFTS", m_Settings.ReceiveGifts, _Value => m_Settings.ReceiveGifts = _Value);
        AddRow("invites", "SETTINGS_PUSH_INVITES", m_Settings.ReceiveInvites, _Value => m_Settings.ReceiveInvites = _Value);
    }

    private void AddRow(string _ID, string _LabelKey, bool _Value, Action<bool> _Changed)
    {
        UIUtils.CreateSettingsRow(this, _ID, m_RowY, _LabelKey, _Value, _NewValue =>
        {
            _Changed(_NewValue);
            // A failure is only logged: the toggle keeps its new value and m_Settings keeps the
            // change.
            GameClient.instance.Send(new UpdateSettings(m_Settings, null, _Error => Print.LogError("UpdateSettings failed: " + _Error)));
        });
        m_RowY += UIUtils.SETTINGS_ROW_HEIGHT;
    }
}
