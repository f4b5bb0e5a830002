/*
 * Places rectangles on a grid sized by each call's rectangle, filling a row left to right, then
 * moving down, tracked only by a count of placements.
 */
using UnityEngine;

public class RectangleStraightPacker : RectanglePacker{
	private int m_Width;
	private int m_Height;

	private int m_ItemCount;
	
	public RectangleStraightPacker ( int _Width , int _Height )
		: base ( _Width , _Height ) {

		m_Width = _Width;
		m_Height = _Height;
	}
	
	public override bool TryPack ( int _RectangleWidth , int _RectangleHeight , out Point _Placement ) {
		_Placement = new Point ( 0 , 0 );

		int maxItemsPerRow = m_Width / _RectangleWidth;
		int maxRows = m_Height / _RectangleHeight;

		int itemsCount = m_ItemCount;

		if ( itemsCount >= maxItemsPerRow * maxRows ) {
			return false;
		}

		// Example: a 100x50 area with 30x20 rectangles fits 3 per row and 2 rows; the fourth call
		// (count 3) is placed at (0, 20).
		int rowIndex = itemsCount % maxItemsPerRow;
		int columnIndex = itemsCount / maxItemsPerRow;

		_Placement = new Point ( rowIndex * _RectangleWidth , columnIndex * _RectangleHeight );

		m_ItemCount++;

		return true;
	}

	public override void RemoveRect ( int _RectId ) { }
}
