/*
 * Shows a searchable list of friends for picking one player, and serves as the list's own
 * selector. Picking a player row calls the supplied action and then the close callback. Search
 * results get their item count appended, which is drawn as a counter row. The finder view also has
 * two buttons that open the friends menu on its invite or search page and then close this view.
 */
using System;
using System.Collections;
using UnityEngine;

public class UICreateThread : UINode, UIObjectsList.ISelector
{
	private Action< PlayerInfo > m_Action;
	private Action m_Close;

	public UICreateThread()
	{
	}

    public static string ID
	{
		get { return "UIContentCreateThread"; }
	}

	public static UICreateThread Create( UINode _Group, string _ID, Rect _Rect, Action< PlayerInfo > _Action, Action _Close )
	{
		UICreateThread _this = UITools.CreateObject< UICreateThread >( _Group, _ID );
		_this.Create( _Rect, _Action, _Close ); 
		return _this;
	}

    public void SelectItem( UIObjectsListItem _View, object _Item )
    {
      // Only player rows react; counter rows hold an int and are ignored. The action runs before
      // close, and each runs only when set.
      if (_Item is PlayerInfo)
      {
        if (m_Action != null)
        {
            m_Action( _Item as PlayerInfo );
        }
        if (m_Close != null)
        {
            m_Close();
        }        
      }
    }

	public void DisplayView( UIObjectsListItem _View, object _Item )
    {
    }

    public void UpdateItems(ArrayList _Items, bool _Reset)
    {
    }

	private void Create( Rect _Rect, Action< PlayerInfo > _Action, Action _Close )
	{
		base.Create( _Rect );

		m_Action = _Action;
		m_Close = _Close;
		
		{
			// The frame leaves 50 units at the top for the finder and 70 at the bottom for the
			// help text.
			UIUtils.CreateInnerFrame( this, new Rect( RectInLCS.x, RectInLCS.y + 50f, RectInLCS.width, RectInLCS.height - 120f ), delegate ( Rect _Area ) {
				UIPlayersList _List = UIPlayersList.Create( this, "list", _Area, FindFriends, CreateView, this, "table_cell_dark_lite", null );
				_List.EnableAttribute( UIAttributeClipping.ID, true );

				UIFriendsSearchFinderView _FinderView = UIFriendsSearchFinderView.Create( this, "finder", new Rect( 0f, 0f, RectInLCS.width, 50f ), delegate () {
					MenuFriends.Instantiate( UIFriends.PageType.Invite );
                    if (_Close != null) _Close();
				}, delegate () {
					MenuFriends.Instantiate( UIFriends.PageType.Search );
                    if (_Close != null) _Close();
				}, _List );
				// After it is created 50 high, the finder is given the whole rect of this view.
				_FinderView.Rect = RectInLCS;

				UIUtils.CreateHelp( this, new Rect( 0.0f, RectInLCS.height - 50f, RectInLCS.width - 20f, 40f ), Language.Get( "CHOOSE_FRIEND_HELP_TEXT" ), null );
				// Starts the first load by running the last query again with a reset.
				_List.SearchAgainUsingLastQuery( true );
			}, false );
		}
	}

	private void FindFriends( string _Query, int _QueryID, bool _Reset, UIObjectsList.ResponseDelegate _Response )
	{
		UIPlayersList.FindFriends( _Query, _QueryID, _Reset, delegate ( ArrayList __Items, int __QueryID, bool __Reset ) { 
			if (__Items != null && __Items.Count > 0)
			{
				// Appends the count as a trailing int, so three friends give [p1, p2, p3, 3]. A
				// null or empty result gets no counter row.
				__Items.Add( __Items.Count );
			}
            if (_Response != null) 
			{
                _Response( __Items, __QueryID, __Reset );
            }
		} );
	}

	private UIObjectsListItem CreateView( UINode _Group, string _ObjectStyle, object _Item, int _Index )
	{
		UIObjectsListItem _View = null;
		if ( _Item is PlayerInfo ) {
			_View = UIPlayersListItem.Create( _Group, "player", new Rect( 0f, 0f, _Group.RectInLCS.width, 75f ),
				_Item as PlayerInfo,
				_ObjectStyle,
				PlayerInfo.PropertyFlag.Nick );
        } 
		else if ( _Item is int )
		{
			_View = UICounterListItem.Create( _Group, "counter", new Rect( 0f, 0f, _Group.RectInLCS.width, 75f ), ( int )_Item, _ObjectStyle );
        }
		// Only rows at odd indices are enabled: index 0 is disabled and index 1 is enabled.
		_View.Enabled = _Index % 2 != 0;
		return _View;
	}
}
