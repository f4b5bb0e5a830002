using System;
using Network.Packets;
using UnityEngine;

/// <summary>
/// The gifts section of a profile: the gifts the player has received, in rows of _CellSize
/// cells, and what else the flags ask for.
/// </summary>
public class UIPlayerProperty : UINode
{
    /// <summary>
    /// What the section shows.
    /// </summary>
    [Flags]
    public enum Flag
    {
        None = 0,
        /// <summary>The gifts the player received.</summary>
        Front = 1 << 0,
        /// <summary>A button that opens the gift shop to give the player a gift.</summary>
        Back = 1 << 1,
        /// <summary>The player's chips and gold.</summary>
        CASH = 1 << 2,
        /// <summary>Ask the server for the gifts even when the player's info holds them.</summary>
        Online = 1 << 3
    }

    /// <summary>
    /// At most this many gifts are asked for.
    /// </summary>
    public const int PAGE_SIZE = 50;

    private PlayerInfo m_Player;
    private Table m_Table;
    private Flag m_Flags;
    private float m_CellSize;
    private Action<bool> m_Done;
    private UINode m_Gifts;

    public static UIPlayerProperty Create(UINode _Group, string _ID, Rect _Rect, PlayerInfo _Player, Table _Table, Flag _Flags, float _CellSize, Action<bool> _Done = null)
    {
        UIPlayerProperty section = UITools.CreateObject<UIPlayerProperty>(_Group, _ID);
        section.Create(_Rect, _Player, _Table, _Flags, _CellSize, _Done);
        return section;
    }

    /// <summary>
    /// _Done(true) runs when the section opened the shop (the owner may close itself).
    /// </summary>
    public void Create(Rect _Rect, PlayerInfo _Player, Table _Table, Flag _Flags, float _CellSize, Action<bool> _Done)
    {
        base.Create(new Rect(_Rect.x, _Rect.y, _Rect.width, 0f));
        m_Player = _Player;
        m_Table = _Table;
        m_Flags = _Flags;
        m_CellSize = _CellSize;
        m_Done = _Done;

        float y = 0f;
        if ((_Flags & Flag.CASH) != 0)
        {
            UIText.Create(this, "cash", new Rect(0f, y, RectInLCS.width, _CellSize * 0.5f),
                Utility.ToDisplayCurrencyString(_Player.Amount, false, false, false, true) + " / " + Utility.StringFormat(Language.Get("PROFILE_COINS_OF_PLAYER"), _Player.Gold),
                UIRender.GetStyle("profile_param_value"));
            y += _CellSize * 0.5f;
        }
        if ((_Flags & Flag.Back) != 0 && !_Player.IsAccount)
        {
            UIButton.Create(this, "button_gift", new Rect(0f, y, RectInLCS.width, _CellSize * 0.5f), Language.Get("PROFILE_SEND_GIFT"), UIRender.GetStyle("profile_button_gift"), OpenShop);
            y += _CellSize * 0.5f;
        }
        m_Gifts = UINode.Create(this, "gifts", new Rect(0f, y, RectInLCS.width, 0f), false);
        if ((_Flags & Flag.Front) != 0 || (_Flags & Flag.Online) != 0)
        {
            if (_Player.Properties != null && (_Flags & Flag.Online) == 0)
                ShowGifts(_Player.Properties.ToArray());
            else
                GameClient.instance.Send(new GetProperty(_Player.ID, 0, PAGE_SIZE, (int _Start, int _Total, Property[] _Gifts) =>
                {
                    m_Player.Properties = new System.Collections.Generic.List<Property>(_Gifts ?? new Property[0]);
                    m_Player.PropertiesQty = _Total;
                    if (this.IsNotNULL())
                        ShowGifts(_Gifts);
                }, (string _Error) => Print.LogError("UIPlayerProperty: " + _Error)));
        }
        FitHeight();
    }

    /// <summary>
    /// Lays the gifts out row by row and fits the section to them.
    /// </summary>
    public void ShowGifts(Property[] _Gifts)
    {
        m_Gifts.RemoveAllNodes();
        int columns = Mathf.Max(1, Mathf.FloorToInt(RectInLCS.width / m_CellSize));
        int count = _Gifts == null ? 0 : _Gifts.Length;
        for (int i = 0; i < count; ++i)
        {
            Property gift = _Gifts[i];
            UIPlayerGift.Create(m_Gifts, "gift_" + i, new Rect((i % columns) * m_CellSize, (i / columns) * m_CellSize, m_CellSize, m_CellSize), () => gift, null, false, false);
        }
        int rows = (count + columns - 1) / columns;
        m_Gifts.Rect = new Rect(m_Gifts.Rect.x, m_Gifts.Rect.y, m_Gifts.Rect.width, rows * m_CellSize);
        FitHeight();
    }

    private void FitHeight()
    {
        Rect = new Rect(Rect.x, Rect.y, Rect.width, m_Gifts.Rect.y + m_Gifts.Rect.height);
    }

    private void OpenShop()
    {
        UIDialogShop.Instantiate(m_Table, new PlayerInfo[] { m_Player }, ShopClassType.Gift);
        if (m_Done != null)
            m_Done(true);
    }
}
