using System;
using UnityEngine;

/// <summary>
/// UIStoreItemList. Draggable list with StoreItem-s
/// </summary>
public class UIStoreItemList : UIDraggable
{
    ///--------------------------------------------------------------------------------
	public static UIStoreItemList Create( UINode _Group, string _ID, Rect _Rect )
    {
        UIStoreItemList _Instance = UITools.CreateObject<UIStoreItemList>( _Group, _ID );

        _Instance.Create( _Rect );

        return _Instance;
    }

    /// <summary>
    /// Does page layout and creates pages
    /// </summary>
    /// <param name="_Size">Amount of pages</param>
    /// <param name="_GetWidth">Page width getter closure</param>
    /// <param name="_GetHeight">Page height getter closure</param>
    /// <param name="_CreateItem">Page creation closure</param>
    public void Populate( int _Size, Func<int, float> _GetWidth, Func<int, float> _GetHeight
        , Action<UINode, int> _CreateItem )
    {
        // 1. Page layout

        // remove all nodes
        Movable.RemoveAllNodes();

        // spacing between pages (default)
        var _PageOffset = ITEM_DEFAULT_OFFSET;

        // total width
        float _TotalWidth = 0f;

        // Pages are measured in order until one crosses the right edge; the spacing is then chosen
        // so that page is partly visible.
        for( int i = 0; i < _Size; i++ )
        {
            var _CurrentItemWidth = _GetWidth( i );
            _TotalWidth += _CurrentItemWidth;

            // calculate widths
            float _NextItemMiddle = _TotalWidth + ( 1f * i ) - RectInLCS.width;

            // first case -
            // content fits into panel
            if( _NextItemMiddle < 0f )
            {
                // check what happens if it is the last one
                if( i == _Size - 1 )
                {
                    // check if page offset isn't too big
                    var _AttemptOffset = Mathf.FloorToInt( ( RectInLCS.width - _TotalWidth ) / i );

                    if( _AttemptOffset < ITEM_DEFAULT_OFFSET )
                    {
                        _PageOffset = _AttemptOffset;
                    }
                }
            }
            // last page item is beyond border
            else if( _NextItemMiddle > 0.75f * _CurrentItemWidth )
            {
                // A page well past the edge is left out and spacing is set so the previous page
                // shows about a quarter; with no gap before the previous page the default stays.
                if( i > 1 )
                    _PageOffset = Mathf.FloorToInt( ( RectInLCS.width + _CurrentItemWidth + ( 0.25f * _GetWidth( i - 1 ) ) - _TotalWidth ) / ( i - 1 ) );

                break;
            }
            // last page item is in the middle
            else if( _NextItemMiddle > 0.25f * _CurrentItemWidth )
            {
                // A page half past the edge is placed to show about a quarter of it.
                _PageOffset = Mathf.FloorToInt( ( RectInLCS.width + ( 0.75f * _CurrentItemWidth ) - _TotalWidth ) / i );

                break;
            }
            // last item is on the border
            else
            {
                // A page just past the edge is placed to show about three quarters of it.
                _PageOffset = Mathf.FloorToInt( ( RectInLCS.width + ( 0.25f * _CurrentItemWidth ) - _TotalWidth ) / i );

                break;
            }
        }

        // 2. Page creation

        // current X _Position for item
        var _CurrentItemX = 0f;

        // create new items 
        for( int i = 0; i < _Size; i++ )
        {
            // Every page uses the same spacing, so a break above still lays out all pages.
            CreateItem( _CreateItem, i, _PageOffset, _CurrentItemX, _GetWidth( i ), _GetHeight( i ) );

            _CurrentItemX += _GetWidth( i ) + _PageOffset;
        }

        // The movable area grows to the bounds of the pages so dragging covers them all.
        Movable.ApplyBoundChildRectToSelf();
    }

    /// <summary>
    /// Horizontal direction only
    /// </summary>
    private void Create( Rect _Rect )
    {
        // Dragging is limited to the X axis.
        base.Create( _Rect, new Vector2( 1f, 0f ) );
    }

    private void CreateItem( Action<UINode, int> _CreateItem, int _Index, int _Offset, float _StartOffset, float _Width, float _Height )
    {
        // create item
        var _Item = UINode.Create( Movable, "page_" + _Index, new Rect( _StartOffset, 0, _Width, _Height ) );

        // call action
        _CreateItem( _Item, _Index );
    }

    /// <summary>
    /// Item default offset
    /// </summary>
    private const int ITEM_DEFAULT_OFFSET = 5;
}
