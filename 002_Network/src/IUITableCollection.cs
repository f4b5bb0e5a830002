/// <summary>
/// A lobby view that lists tables (UILobbyController.TableCollections).
/// </summary>
public interface IUITableCollection
{
	bool ShowFriends { set; }

	/// <summary>Shows the loading state while the lobby refreshes.</summary>
	void CreateLoader();

	void UpdateTableView(TableInfo[] _Tables);

	void SelectTable(TableInfo _Table);
}
