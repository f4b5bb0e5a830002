using System.Collections;

/// <summary>
/// Contracts of a list of objects shown as rows: the owner that reacts to its rows and the reply
/// a query for items gives.
/// </summary>
public class UIObjectsList : UINode
{
	/// <summary>
	/// The owner of a list: told when a row is chosen, when a row shows its item and when the items
	/// change (_Reset: the list was started again rather than extended).
	/// </summary>
	public interface ISelector
	{
		void SelectItem(UIObjectsListItem _View, object _Item);
		void DisplayView(UIObjectsListItem _View, object _Item);
		void UpdateItems(ArrayList _Items, bool _Reset);
	}

	/// <summary>
	/// The answer to the query numbered _QueryID: its items, and whether they replace the list.
	/// </summary>
	public delegate void ResponseDelegate(ArrayList _Items, int _QueryID, bool _Reset);
}
