using Network.Packets;
using UnityEngine;

/// <summary>
/// How many players are online in the game, asked from the server (OnlineCount) when shown and
/// then every UPDATE_PERIOD seconds while on screen.
/// </summary>
public class UIOnlineCounter : UINode
{
    public const float UPDATE_PERIOD = 60f;

    private UIText m_Label;
    private float m_LastRequest = float.MinValue;
    private int m_Count = -1;

    public int Count
    {
        get { return m_Count; }
    }

    public static UIOnlineCounter Create(UINode _Group, string _ID, Rect _Rect)
    {
        UIOnlineCounter counter = UITools.CreateObject<UIOnlineCounter>(_Group, _ID);
        counter.Create(_Rect);
        return counter;
    }

    public override void Create(Rect _Rect)
    {
        base.Create(_Rect);
        m_Label = UIText.Create(this, "label", new Rect(0f, 0f, _Rect.width, _Rect.height), string.Empty, UIRender.GetStyle("main_online_counter"));
        gameObject.SetActive(true);
    }

    private void Update()
    {
        if (Time.time - m_LastRequest < UPDATE_PERIOD)
            return;
        m_LastRequest = Time.time;
        GameClient.instance.Send(new OnlineCount(SetCount));
    }

    /// <summary>
    /// Shows _Count players online.
    /// </summary>
    public void SetCount(int _Count)
    {
        if (this.IsNULL())
            return;
        m_Count = _Count;
        m_Label.Text = Utility.StringFormat(Language.Get("MAIN_ONLINE_COUNT"), _Count);
    }
}
