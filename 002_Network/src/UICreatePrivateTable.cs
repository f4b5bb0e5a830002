/*
 * Builds the dialog for creating a private table. It first measures the table's description pairs
 * to fix the dialog width, then stacks a title, a framed two-column grid of keys and values, and a
 * create button from the top down. The running y tracks the next free vertical position, and at
 * the end the dialog height is cut to what was stacked.
 */
using UnityEngine;
using System.Collections.Generic;

public class UICreatePrivateTable : UINode
{
	public UICreatePrivateTable()
	{
	}

	public static UICreatePrivateTable Create( UINode _Group, string _ID, Rect _Rect, TableInfo _Table, System.Action _Success )
	{
		UICreatePrivateTable _this = UITools.CreateObject<UICreatePrivateTable>( _Group, _ID );
		_this.Create( _Rect, _Table, _Success );
		return _this;
	}

	public void Create( Rect _Rect, TableInfo _Table, System.Action _Success )
	{
		base.Create( _Rect );

		float y = RectInLCS.y;

		Dictionary<string, string> tableDescription = _Table.GetDescription();

		UIStyle keyStyle = UIRender.GetStyle( "dialog_create_private_table_key" );
		UIStyle valueStyle = UIRender.GetStyle( "dialog_create_private_table_value" );
		// The column width is the widest key or value text, with 200 as the floor; the info height
		// adds up, for each pair, the taller of its key and value measured without wrapping.
		float maxCellWidth = 200f; // Min width
		float maxInfoHeight = 0f;
		foreach ( var kv in tableDescription ) {
			Vector2 keySize = keyStyle.CalcScreenSize( kv.Key, 0.0f, false );
			Vector2 valueSize = valueStyle.CalcScreenSize( kv.Value, 0.0f, false );
			maxCellWidth = Mathf.Max( maxCellWidth, keySize.x );
			maxCellWidth = Mathf.Max( maxCellWidth, valueSize.x );
			maxInfoHeight += Mathf.Max( keySize.y, valueSize.y );
		}
		float infoSideMargin = 20f;
		// The width becomes two equal columns plus both side margins, e.g. a widest text of 250
		// gives 250*2 + 20*2 = 540. The height passed in is kept until the end.
		RectInLCS = new Rect( RectInLCS.x, RectInLCS.y, maxCellWidth * 2 + infoSideMargin * 2, RectInLCS.height );

		UIStyle titleStyle = UIRender.GetStyle( "dialog_title" );
		string titleText = Language.Get( "CREATE_PRIVATE_TABLE_TITLE" );
		// The title is measured only after the width is set, because its wrapped height depends on
		// that width.
		float titleHeight = titleStyle.CalcHeight( titleText, RectInLCS.width - titleStyle.Padding.horizontal, true ) + titleStyle.Padding.vertical;
		UIText.Create( this, "title", new Rect( RectInLCS.x, y, RectInLCS.width, titleHeight ), titleText, titleStyle, false, null );

		y += titleHeight;

		float infoMarginInside = 15f;
		Rect infoRect = new Rect( RectInLCS.x + infoSideMargin, y, RectInLCS.width - infoSideMargin * 2, maxInfoHeight + infoMarginInside * 2 );
		UIUtils.CreateInnerFrame( this, infoRect, delegate( Rect _InnerRect ) {
			float currentY = infoMarginInside;
			foreach ( var kv in tableDescription ) {
				// Inside the frame, each row is measured again with wrapping at half the inner
				// width. Rows therefore may not match the unwrapped sum used to size the frame.
				// Rows start below the inner margin.
				float cellHeight = Mathf.Max( keyStyle.CalcScreenHeight( kv.Key, _InnerRect.width / 2, true ), valueStyle.CalcScreenHeight( kv.Value, _InnerRect.width / 2, true ) );
				UIText.Create( this, "info_key", new Rect( _InnerRect.x, _InnerRect.y + currentY, _InnerRect.width / 2, cellHeight ), kv.Key, keyStyle, false, null );
				UIText.Create( this, "info_value", new Rect( _InnerRect.x + _InnerRect.width / 2, _InnerRect.y + currentY, _InnerRect.width / 2, cellHeight ), kv.Value, valueStyle, false, null );
				currentY += cellHeight;
			}
		}, false );
		y += infoRect.height;

		// Creation button
		float buttonWidth = 244f;
		float buttonHeight = 72f;
		float buttonX = RectInLCS.x + (RectInLCS.width - buttonWidth) * 0.5f;
		y += 20f;
		// The button is drawn inside its nominal 244x72 slot: 15 in from each side and 72 + 10 -
		// 31 = 51 high, shifted 8 down. The y position still advances by the full 72.
		UIButton.Create( this, "button_create", new Rect( buttonX + 15f, y - 5 + 13, buttonWidth - 30f, buttonHeight + 10f - 31 ), true, false, false, Language.Get( "CREATE_PRIVATE_TABLE_BUTTON" ), UIRender.GetStyle( "dialog_button_positive" ), _Success );
		y += buttonHeight;

		// Bottom spacing
		y += 15f;

		// The final height spans everything stacked from the top down to y, replacing the height
		// given to Create.
		RectInLCS = new Rect( RectInLCS.x, RectInLCS.y, RectInLCS.width, y - RectInLCS.y );
	}
}
