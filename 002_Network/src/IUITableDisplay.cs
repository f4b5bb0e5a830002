/// <summary>
/// A lobby view that shows the selected table (UILobbyController.TableDisplays).
/// </summary>
public interface IUITableDisplay
{
	void SelectTable(TableInfo _Table);
}
