using Network.Packets;
using UnityEngine;

/// <summary>
/// The blackjack lobby's controller: its table lists show the tables of the player's current
/// blackjack category (BLACKJACK_SHOWTABLES). Blackjack has no private tables in this client
/// (the server's private desk command is poker's), so none can be created.
/// </summary>
public class BlackjackLobbyController : UILobbyController
{
    public override bool ShowCreatePrivateTables
    {
        get { return false; }
    }

    /// <summary>
    /// No private table view: ShowCreatePrivateTables is false, so lists never ask for one.
    /// </summary>
    public override UIBasePrivateView CreatePrivateTableView(UIDraggable _TableList)
    {
        return null;
    }

    /// <summary>
    /// Only logs: no private blackjack table can be created.
    /// </summary>
    public override void CreatePrivateTable()
    {
        Print.LogWarning("BlackjackLobbyController: blackjack has no private tables");
    }

    /// <summary>
    /// Back to the highest category the player's chips allow, with friends mode off.
    /// </summary>
    public override void UpdateValuesToDefault()
    {
        Account.instance.SetDeskCategoryID(GameID.BLACKJACK, Account.instance.GetMaxAvailableDeskCategoryID(GameID.BLACKJACK, Account.instance.Info.Amount));
        UpdateShowFriend(false, true);
    }

    /// <summary>
    /// Takes the player's category when none is stored yet, as the HD main menu creates the
    /// lobby without UpdateValuesToDefault.
    /// </summary>
    public override void PushValues()
    {
        if (Account.instance.GetDeskCategoryID(GameID.BLACKJACK) == Category.INVALID_ID)
            Account.instance.SetDeskCategoryID(GameID.BLACKJACK, Account.instance.GetMaxAvailableDeskCategoryID(GameID.BLACKJACK, Account.instance.Info.Amount));
        base.PushValues();
    }

    /// <summary>
    /// Asks for the tables of the current category; only the answer to the latest refresh is
    /// shown.
    /// </summary>
    protected override void RefreshTableNoFriends(float _InternalTimeStamp)
    {
        GameClient.instance.Send(new ShowBlackjackTables(Account.instance.GetDeskCategoryID(GameID.BLACKJACK), (TableInfo[] _Tables) =>
        {
            if (this != null && IsFreshRefresh(_InternalTimeStamp))
                ShowTables(_Tables ?? new TableInfo[0]);
        }, Print.LogError));
    }
}
