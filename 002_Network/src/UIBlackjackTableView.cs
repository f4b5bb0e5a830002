using UnityEngine;

/// <summary>
/// Lobby tile for the blackjack table picked in the lobby (a table display of the controller):
/// its buy-in and seats, a play and a view button. A double tap on the tile views the table.
/// </summary>
internal class UIBlackjackTableView : UIBaseTableView, IUITableDisplay
{
    private UIText m_BuyinLabel;
    private UIText m_PlacesLabel;
    private UIButton m_PlayButton;
    private UIButton m_ViewButton;

    public static UIBlackjackTableView Create(UINode _Group, string _ID, Rect _Rect, UILobbyController _Controller)
    {
        var _View = UITools.CreateObject<UIBlackjackTableView>(_Group, _ID);
        _View.Create(_Rect.width, _Rect.height, _Controller.Settings, null, _Controller);
        _View.transform.localPosition += new Vector3(_Rect.x, _Rect.y, 0.0f);
        _Controller.TableDisplays.Add(_View);
        return _View;
    }

    public void SelectTable(TableInfo _Table)
    {
        TableInfo = _Table;
        EnableCtrls(_Table != null);
    }

    public override void EnableCtrls(bool _Enable, float _Phase = MIN_PHASE_VALUE)
    {
        base.EnableCtrls(_Enable, _Phase);
        Origin.gameObject.SetActive(Enabled);
        if (!Enabled)
            return;
        m_BuyinLabel.Text = TableInfo.Buyin != null ? TableInfo.Buyin.ToString() : string.Empty;
        m_PlacesLabel.Text = Utility.StringFormat("{0}/{1}", TableInfo.Players.Length, TableInfo.Places);
        // Only a table with a free seat the chips allow can be joined; any can be watched.
        m_PlayButton.gameObject.SetActive(TableInfo.Available);
    }

    protected override void Create(float _MaxTableWidth, float _MaxTableHeight, UILobbyController.UISettings _Settings, UIDraggable _List, UILobbyController _Controller)
    {
        base.Create(_MaxTableWidth, _MaxTableHeight, _Settings, _List, _Controller);
        Rect rect = Origin.RectInLCS;
        UIStyle label = UIRender.GetStyle("lobby_poker_table_buyin");
        m_BuyinLabel = UIText.Create(Origin, "buyin", new Rect(0.0f, rect.height * 0.2f, rect.width, rect.height * 0.15f), string.Empty, label);
        m_PlacesLabel = UIText.Create(Origin, "places", new Rect(0.0f, rect.height * 0.4f, rect.width, rect.height * 0.15f), string.Empty, label);
        UIButton.Create(Origin, "lobby_blackjack_table", rect, string.Empty, UIStyle.none, TapToTable);
        // Created after the tile's button so they sit above it.
        Rect button = new Rect(0.0f, rect.height * 0.75f, rect.width * 0.5f, rect.height * 0.2f);
        m_PlayButton = UIButton.Create(Origin, "playButton", button, Language.Get("LOBBY_PLAY_BUTTON"), UIRender.GetStyle("lobby_button"), DoPlay);
        button.x = rect.width * 0.5f;
        m_ViewButton = UIButton.Create(Origin, "viewButton", button, Language.Get("LOBBY_VIEW_BUTTON"), UIRender.GetStyle("lobby_button"), DoView);
        Origin.gameObject.SetActive(false);
    }

    protected override void DoPlay()
    {
        if (!Enabled)
            return;
        TableManager.instance.Play(TableInfo, Controller.Return, ExternalApp.Location.TABLES, false);
    }

    protected override void DoView()
    {
        if (!Enabled)
            return;
        TableManager.instance.Observe(TableInfo, Controller.Return, ExternalApp.Location.TABLES, false);
    }

    protected override void DoDestroy()
    {
        if (Controller != null)
            Controller.TableDisplays.Remove(this);
        base.DoDestroy();
    }
}
