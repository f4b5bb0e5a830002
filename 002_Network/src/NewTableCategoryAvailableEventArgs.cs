/*
 * Tells the player that a new table category is available and offers a search-table button to
 * reach it. The view is either a modal notification with its own close action or a list entry 135
 * high, and both show the category's bets taken from the account. SearchTable looks at the first
 * non-tournament table currently being played. It then either calls play-now again, stores the new
 * category and quits that table to the menu, or stores the category and opens the lobby.
 */
using System;
using System.Linq;

public class NewTableCategoryAvailableEventArgs : ServerEventArgs
{
	public NewTableCategoryAvailableEventArgs() {}
	/// <summary>
	/// The event is created with INVALID_ID, so DeleteEvent returns without contacting the server
	/// and the base IsUnread rule gives false.
	/// </summary>
	public NewTableCategoryAvailableEventArgs(int _TableCategoryId) : base(false)
	{
		TableCategoryID = _TableCategoryId;
	}

	/* PROPERTIES *************************************************************/
	public int TableCategoryID { get; set; }
	[System.Xml.Serialization.XmlIgnore]
	public override ServerEventType Type { get { return ServerEventType.Other; } }

	/* METHODS ****************************************************************/
    public override UINode CreateView(UINode _Group, UnityEngine.Rect _Rect, UIContentStyle _Style)
    {
		if (_Style == UIContentStyle.MODAL)
		{ 
			// The variable is declared before the close lambda so the lambda can capture it; it
			// only removes the notification once Show has returned and assigned it.
			UINotification notificaiton = null;
			System.Action close = () =>
			{
				if (notificaiton.IsNotNULL()) {notificaiton.Remove();}
			};
			notificaiton = UINotification.Show((UINode _Frame, UnityEngine.Rect _FrameRect) =>
            {
                UINotificationView.Create(_Frame, "content", _FrameRect, _Style,
                UIRender.GetStyle("new_category"),
                GetTitle(), GetText(),
                UIRender.GetStyle("dialog_game_notification_center_title"),
                UIRender.GetStyle("dialog_game_notification_center_text"),
                null, 
				GetButtons(_Style),
				false, close);
            }) as UINotification;
			return notificaiton;
		}

		return UINotificationView.Create(
            _Group, "content", new UnityEngine.Rect(_Rect.x, _Rect.y, _Rect.width, 135f), _Style, 
            UIRender.GetStyle("new_category"),
            GetTitle(), GetText(),
            UIRender.GetStyle("events_box_title"),
            UIRender.GetStyle("events_box_text"),
            null, GetButtons(_Style),
			false, null,
			null, Date);
    }

	private UINotificationView.UIButtonConfig[] GetButtons(UIContentStyle _Style)
	{
		return (new UINotificationView.UIButtonConfig[]
        {
            new UINotificationView.UIButtonConfig()
            {
                ButtonContent = new UIContentButton() 
                {
                    Text = Language.Get("SEARCH_TABLE").ToUpperInvariant(),
                    Type = UIContentButton.ButtonType.Positive,
					Delegate = SearchTable
                },
                Style = _Style == UIContentStyle.MODAL? 
					UIRender.GetStyle("dialog_game_notification_accept_button") :
					UIRender.GetStyle("events_box_accept_button")
            }
        });
	}

	private void SearchTable()
	{
        var tables = TableManager.instance.GetPlayingTables();
		
		// Only the first non-tournament table counts. If its session is a play-now session,
		// PlayNow is called with that session's Return value and the category is not stored.
		var otherTable = tables.FirstOrDefault(r => !r.Session.Tournament);
		if (otherTable.IsNotNULL() && otherTable.Session.IsPlayNow) 
		{ 
			TableManager.instance.PlayNow(otherTable.Session.Return, false); 
		}
		else 
		{
			// The chosen category is stored for this game ID before either navigation path runs.
			Account.instance.SetDeskCategoryID(AppConfig.GAME_ID, TableCategoryID);
			if (otherTable.IsNotNULL())
			{
				otherTable.QuitToMenu(true, false);
			}
			else
			{
				MenuLobby.Instantiate();	
			}
		}
	}

	private string[] GetText()
	{
        return (new string[]
		{
            Utility.StringFormat(Language.Get("NOTIFICATION_MESSAGE_TABLE_BETS"), Account.instance.GetDeskBetsStringByCategoryID(AppConfig.GAME_ID, TableCategoryID))
        });
	}
	private string GetTitle()
	{
		return Language.Get("NOTIFICATION_MESSAGE_NEW_TABLE_CATEGORY_AVAILABLE");
	}
}
