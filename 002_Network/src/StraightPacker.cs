/*
 * Places equal square items of a fixed size into a square area, row by row, from a running count.
 * The size arguments passed to TryPack are ignored.
 */
using UnityEngine;

public class StraightPacker : RectanglePacker {
	private int m_Size;
	private int m_ItemSize;

	private int m_ItemCount;

	public StraightPacker ( int _Size , int _ItemSize )
		: base( _Size , _Size ) {
		m_Size = _Size;
		m_ItemSize = _ItemSize;
	}
	
	/// <summary>
	/// Capacity is SideSize squared, so a full area returns false with placement (0, 0).
	/// </summary>
	public override bool TryPack ( int _RectangleWidth , int _RectangleHeight , out Point _Placement ) {
		_Placement = new Point ( 0 , 0 );

		if ( IsFull ( ) ) {
			return false;
		}

		int maxItemsPerRow = SideSize ( );

		int rowIndex = m_ItemCount % maxItemsPerRow;
		// Example: size 256 and item 64 give 4 per row and 16 items in all; count 5 is placed at
		// (64, 64).
		int columnIndex = Mathf.FloorToInt ( ( float ) m_ItemCount / ( float ) SideSize ( ) );

		_Placement = new Point ( rowIndex * m_ItemSize , columnIndex * m_ItemSize );

		m_ItemCount++;

		return true;
	}
	
	public override void RemoveRect ( int _RectId ) { }

	private int MaxItemsCount ( ) {
		int sideSize = SideSize ( );

		return sideSize * sideSize;
	}

	private int SideSize ( ) {
		return Mathf.FloorToInt ( ( float ) m_Size / ( float ) m_ItemSize );
	}

	private bool IsFull ( ) {
		return m_ItemCount >= MaxItemsCount ( );
	}
}
