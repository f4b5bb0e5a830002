using Network.Packets;
using UnityEngine;

/// <summary>
/// A player's status line: the text the player wrote about themself, under a label column of
/// _LabelWidth. On the player's own profile, when _Editable, a tap edits it and the new text is
/// saved on the server (SetStatus); on failure the old text comes back.
/// </summary>
public class UIPlayerStatus : UINode
{
    private const float LINE_HEIGHT = 44f;

    private PlayerInfo m_Player;
    private UITextField m_Field;
    private UIText m_Text;

    public static UIPlayerStatus Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, float _LabelWidth, bool _Editable)
    {
        UIPlayerStatus status = UITools.CreateObject<UIPlayerStatus>(_Group, _ID);
        status.Create(_Rect, _Player, _LabelWidth, _Editable);
        return status;
    }

    public void Create(Rect _Rect, PlayerInfo _Player, float _LabelWidth, bool _Editable)
    {
        base.Create(new Rect(_Rect.x, _Rect.y, _Rect.width, Mathf.Max(_Rect.height, LINE_HEIGHT)));
        m_Player = _Player;
        float height = RectInLCS.height;
        UIText.Create(this, "label", new Rect(0f, 0f, _LabelWidth, height), Language.Get("PROFILE_STATUS"), UIRender.GetStyle("profile_param_key"));
        Rect value = new Rect(_LabelWidth, 0f, RectInLCS.width - _LabelWidth, height);
        string text = _Player.UseSupportStatus ? Language.Get("PROFILE_SUPPORT_STATUS") : (_Player.Status ?? string.Empty);
        if (_Editable && _Player.IsAccount)
        {
            m_Field = UITextField.Create(this, "value", value, text, Language.Get("PROFILE_STATUS_PLACEHOLDER"), UIRender.GetStyle("profile_param_value"), SetStatus.MaxLength, false, UIKeyboardType.Text);
            m_Field.OnCommitChanges += Save;
        }
        else
        {
            m_Text = UIText.Create(this, "value", value, text, UIRender.GetStyle("profile_param_value"));
        }
    }

    public string Text
    {
        get { return m_Field.IsNotNULL() ? m_Field.Text : m_Text.Text; }
    }

    /// <summary>
    /// Sends the new status (the field commits here when editing ends); the account's status is
    /// updated when the server accepts it, and the field shows the old one again when it refuses.
    /// </summary>
    public void Save(string _Status)
    {
        string previous = m_Player.Status ?? string.Empty;
        if (_Status == previous)
            return;
        GameClient.instance.Send(new SetStatus(_Status, (string _Saved) =>
        {
            m_Player.Status = _Saved;
        }, (string _Error) =>
        {
            Print.LogError("UIPlayerStatus: " + _Error);
            if (m_Field.IsNotNULL())
                m_Field.Text = previous;
        }, null));
    }
}
