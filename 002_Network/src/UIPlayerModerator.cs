/*
 * Adds a collapsible section that, when toggled open, shows the player's converted ID in a
 * key/value row. Tapping the row opens a popup that copies the ID. UpdateSection rebuilds the
 * group's children from scratch on every call. It then sizes and places the group to fit the
 * content and calls the base layout helpers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPlayerModerator : UIPlayerSection {
	public UIPlayerModerator () {
	}

	static public UIPlayerModerator Create ( UINode _Group, string _ID, Rect _Rect, PlayerInfo _Profile ) {
		UIPlayerModerator _UIModerator	= UITools.CreateObject< UIPlayerModerator >( _Group, _ID );
		
		_UIModerator.Create( _Rect, _Profile );
		
		return _UIModerator;
	}

	protected override string SectionName { get { return "Moderator's info"; }}

	protected override void UpdateSection ( bool _Instant ) {
		if ( Group.IsNULL() )	{
			return;
		}

		// Clearing first keeps repeated updates from stacking duplicate rows.
		Group.RemoveAllNodes();

		float	_Offset	= 0;

		if ( Toggle.Toggled ) {
			UIStyle	_Key	= UIRender.GetStyle( "profile_param_key" );
			UIStyle	_Value	= UIRender.GetStyle( "profile_param_value" );
			// Row height is the larger of the two font sizes.
			float	_Height	= Mathf.Max( _Key.FontSize, _Value.FontSize );
			
			float	_Margin	= 10;
			// Columns split the width inside the margins 1:2. For example, a width of 320 with a
			// margin of 10 gives 100 and 200, so the value starts at x = 320 - 200 - 10 = 110.
			float	_Width_3	= (Group.RectInLCS.width-_Margin*2)/3;
			float	_Width_23	= (Group.RectInLCS.width-_Margin*2)*2/3;
			float	_X	= Group.RectInLCS.width - _Width_23 - _Margin;
			
			var  formatID = Utility.GetConvertedUserID(Player.ID.ToString());

			UIText.Create( Group, "id_label", new Rect( _Margin, _Offset, _Width_3, _Height ), "ID:", _Key );
			UIText.Create( Group, "id_value", new Rect( _X, _Offset, Group.RectInLCS.width - _Width_23, _Height ), formatID, _Value );
			
			// The full-row button's callback opens the popup at the horizontal centre and top y of
			// its world-space rect.
			var button = UIButton.Create( Group, "id_copy", new Rect( _Margin, _Offset, Group.RectInLCS.width, _Height ), string.Empty, UIStyle.none);
			button.Deferred = ()=> UIPopupBaloon.Instantiate(new Vector2(button.RectInWCS.center.x, button.RectInWCS.y), new List<PopupButton>{
				new PopupButton
				{
					Caption = Language.Get("POPUP_MENU_COPY"),
					Action = () =>
					{
						// Copies the same converted ID that the row displays.
						HWUtils.CopyToClipboard(formatID);
					}
				}
			});
			
			_Offset	+= _Height;
		}
		
		// The group sits 55 below the top, with a height of 0 when collapsed.
		Group.Rect	= new Rect( 0, 55, RectInLCS.width, _Offset );
		
		ApplyBoundChildRectToSelf();
		
		MoveParentIterator( _Instant );
	}
}
