/*
 * Draws the spline as a flat mesh band with vertices Width to each side of every node and mitred
 * joints, and passes progress, tint and smoothing values to the renderer's material. Create
 * registers a UIRender material description that reads the renderer's material, then builds the
 * mesh. OnWillRenderObject applies that description before each render, and OnDestroy releases it.
 * UpdateMesh finds or adds the MeshFilter and MeshRenderer, so the material properties only work
 * after it has run. It must be called again whenever the nodes change; ScaleToRect does this after
 * remapping node positions into a target rect.
 */
using UnityEngine;
using System;

/// <summary>
/// Less cool spline line renderer based on the mesh
/// </summary>
public class UISplineMesh : UISpline
{
    ///--------------------------------------------------------------------------------
	public static UISplineMesh Create( UINode _Parent, string _ID, Rect _Rect, string _FileName )
    {
        // Runs the instance Create before returning, so the caller gets an object whose material
        // description and mesh already exist.
        UISplineMesh instance = UITools.InstantiateObject<UISplineMesh>( _Parent, _ID, _FileName );

        instance.Create( _Rect );

        return instance;
    }

    /// <summary>
    /// Smooth amount in pixels
    /// </summary>
    public float SmoothPixelNum 
    {
        get
        {
            // Reads sharedMaterial, so unlike the getters below it does not create a per-renderer
            // material instance; m_MeshRenderer is null until UpdateMesh has run.
            return m_MeshRenderer.sharedMaterial.GetFloat( "_SmoothPixelNum" );
        }
    }

    /// <summary>
    /// Progress from 0 to 1
    /// </summary>
    public float Progress
    {
        // Renderer.material gives this renderer its own material instance, so setting Progress
        // affects only this spline and not others sharing the asset.
        get
        {
            return m_MeshRenderer.material.GetFloat( "_Progress" );
        }
        set
        {
            m_MeshRenderer.material.SetFloat( "_Progress", value );
        }
    }

    /// <summary>
    /// Gets or sets the tint color for the line renderer.
    /// </summary>
    /// <value>The color</value>
    public override Color Color
    {
        set
        {
            m_MeshRenderer.material.SetColor( "_ColorOverlay", value );
        }

        get
        {
            return m_MeshRenderer.material.GetColor( "_ColorOverlay" );
        }
    }

    /// <summary>
    /// Creates script at a specific UI location based on an array of control points
    /// </summary>
    public override void Create( Rect _rect )
    {
        base.Create( _rect );

        // The lambda reads m_MeshRenderer when it is called, not now; the field is still unset
        // here and is assigned by UpdateMesh on the next line.
        m_MaterialDescr = UIRender.AllocMaterial( new UISpecialMaterial( _Material => m_MeshRenderer.material, null, GetAttributes() ) );
        
        UpdateMesh();
    }

    ///
    /// Scale nodes that could fit into rect
    /// _Border - describes left, right, top, bottom borders
    ///
    public void ScaleToRect( Rect _Rect, RectOffset _Border )
    {
        // Nodes is replaced by remapped clones, and the mesh is then rebuilt from the new
        // positions.
        Nodes = ScaleSplineNodesToRect( _Rect, new RectOffs( _Border.left, _Border.right, _Border.top, _Border.bottom ) );

        UpdateMesh();
    }

    /// <summary>
    /// Redraws the curve after the control points have been updated.
    /// </summary>
    public void UpdateMesh()
    {
        if( m_MeshFilter == null )
            m_MeshFilter = gameObject.GetComponent<MeshFilter>();

        if( m_MeshFilter == null )
            m_MeshFilter = gameObject.AddComponent<MeshFilter>();

        if( m_MeshRenderer == null )
            m_MeshRenderer = gameObject.GetComponent<MeshRenderer>();

        if( m_MeshRenderer == null )
            m_MeshRenderer = gameObject.AddComponent<MeshRenderer>();

        if( m_MeshFilter.sharedMesh == null )
            m_MeshFilter.sharedMesh = new Mesh();

        // Clearing first drops the old triangles, so a shorter vertex array assigned below leaves
        // no stale indices; an empty spline stops here with an empty mesh.
        m_MeshFilter.sharedMesh.Clear();

        var _Nodes = SplineLocal.ToArray();

        if( _Nodes.Length == 0 )
        {
            return;
        }

        // Two vertices per node, one on each side. An open line has one segment fewer than it has
        // nodes, and a closed line adds a segment from the last node back to the first; each
        // segment is two triangles. Example: 4 open nodes give 3 segments, 8 vertices, 6 triangles
        // and 18 indices, while 4 closed nodes give 24 indices.
        int _VertexPairsCount = _Nodes.Length + ( Closed ? 0 : -1 );
        int _VertexCount = _Nodes.Length * 2;
        int _TriCount = _VertexPairsCount * 2;

        float _Length = 0f;

        var _Vertices = new Vector3[ _VertexCount ];
        var _Normals = new Vector3[ _VertexCount ];
        var _UVs = new Vector2[ _VertexCount ];
        var _Colors = new Color[ _VertexCount ];

        var _Tri = new int[ _TriCount * 3 ];

        // First pair. When closed, it is offset along the sum of the directions to the last node
        // and to node 1. When open, it is offset perpendicular to the first segment. Both read
        // _Nodes[1], so a non-empty spline is expected to hold at least two nodes.
        if( Closed ) //CLOSED LINE
        {
            // start
            var _RunBack = ( _Nodes[ _Nodes.Length - 1 ].Position - _Nodes[ 0 ].Position ).normalized;
            var _RunNext = ( _Nodes[ 1 ].Position - _Nodes[ 0 ].Position ).normalized;
            var _Normal = ( _RunBack + _RunNext ).normalized * Width;

            var _PtLUp = _Normal;
            var _PtLDown = -_Normal;

            _Vertices[ 0 ] = _Nodes[ 0 ].Position + _PtLUp;
            _Vertices[ 1 ] = _Nodes[ 0 ].Position + _PtLDown;

            _Length = ( _Vertices[ 1 ] - _Vertices[ 0 ] ).magnitude;

            // Each pair stores u = -L/2 and +L/2 across the band and v = L/2, where L is the span
            // of the pair; a straight run with Width 3 gives L 6 and UVs (-3,3) and (3,3).
            _UVs[ 0 ] = new Vector2( -0.5f * _Length, 0.5f * _Length );
            _UVs[ 1 ] = new Vector2( 0.5f * _Length, 0.5f * _Length );

            _Normals[ 0 ] = Vector3.forward;
            _Normals[ 1 ] = Vector3.forward;

            _Colors[ 0 ] = _Nodes[ 0 ].Color;
            _Colors[ 1 ] = _Nodes[ 0 ].Color;
        }
        else //NOT CLOSED
        {
            var _RunNext = ( _Nodes[ 1 ].Position - _Nodes[ 0 ].Position ).normalized;
            // Run × +Z gives the perpendicular in XY: a run along +X yields (0,-1,0), so with
            // Width 3 the up vertex of node (0,0) is (0,-3).
            var _Normal = Vector3.Cross( _RunNext, Vector3.forward ).normalized * Width;

            var _PtLUp = _Normal;
            var _PtLDown = -_Normal;

            _Vertices[ 0 ] = _Nodes[ 0 ].Position + _PtLUp;
            _Vertices[ 1 ] = _Nodes[ 0 ].Position + _PtLDown;

            _Length = ( _Vertices[ 1 ] - _Vertices[ 0 ] ).magnitude;

            _UVs[ 0 ] = new Vector2( -0.5f * _Length, 0.5f * _Length );
            _UVs[ 1 ] = new Vector2( 0.5f * _Length, 0.5f * _Length );

            _Normals[ 0 ] = Vector3.forward;
            _Normals[ 1 ] = Vector3.forward;

            _Colors[ 0 ] = _Nodes[ 0 ].Color;
            _Colors[ 1 ] = _Nodes[ 0 ].Color;
        }

        // Each interior node gets a mitred joint. Both adjacent segments are offset by Width to
        // the same side, and their offset lines are intersected, so the band keeps its width along
        // each segment and widens at sharp bends.
        for( int i = 1; i < _Nodes.Length - 1; i++ )
        {
            var _RunBack = ( _Nodes[ i - 1 ].Position - _Nodes[ i ].Position ).normalized;
            var _RunNext = ( _Nodes[ i + 1 ].Position - _Nodes[ i ].Position ).normalized;

            var _Run = _RunBack + _RunNext;

            // If the neighbours lie in exactly opposite directions, the sum is zero and the next
            // segment's perpendicular is used instead. Otherwise the bisector is flipped when
            // (runBack × runNext).z is negative, which keeps the up side the same from node to
            // node.
            if( Mathf.Approximately( _Run.sqrMagnitude, 0f ) )
            {
                _Run = Vector3.Cross( _RunNext, Vector3.forward );
            }
            else if( Vector3.Cross( _RunBack, _RunNext ).z < 0f )
            {
                _Run *= -1f;
            }

            // normal vectors of previous, next lines
            var _NormalBack = Vector3.Cross( _RunBack, Vector3.forward ).normalized;
            var _NormalNext = Vector3.Cross( _RunNext, Vector3.forward ).normalized;

            // Each segment normal is turned toward _Run (positive XY dot product); the magnitude
            // check skips zero normals from coincident nodes.
            if( !Mathf.Approximately( 0f, _NormalBack.magnitude ) && _NormalBack.x * _Run.x + _NormalBack.y * _Run.y < 0 )
            {
                _NormalBack *= -1f;
            }

            if( !Mathf.Approximately( 0f, _NormalNext.magnitude ) && _NormalNext.x * _Run.x + _NormalNext.y * _Run.y < 0 )
            {
                _NormalNext *= -1f;
            }

            var _BackL1 = _Nodes[ i - 1 ].Position + _NormalBack * Width;
            var _BackL2 = _Nodes[ i ].Position + _NormalBack * Width;
            var _NextL1 = _Nodes[ i ].Position + _NormalNext * Width;
            var _NextL2 = _Nodes[ i + 1 ].Position + _NormalNext * Width;

            // Example with Width 3, prev (-10,0), node (0,0) and next (0,10): _Run (-1,1) is
            // flipped to (1,-1), and the normals become (0,-1) and (1,0). The offset lines y=-3
            // and x=3 meet at (3,-3), so the pair is (3,-3) and (-3,3), with L about 8.49.
            var _ptLUp = LineIntersectionPoint( _BackL1, _BackL2, _NextL1, _NextL2 );
            // The intersection comes back with z 0, so the node's depth is restored before the
            // offset is taken.
            _ptLUp.z = _Nodes[ i ].Position.z;

            // fill the vertices array
            var _PtLUp = _ptLUp - _Nodes[ i ].Position;
            var _PtLDown = -_PtLUp;

            _Vertices[ i * 2 ] = _Nodes[ i ].Position + _PtLUp;
            _Vertices[ i * 2 + 1 ] = _Nodes[ i ].Position + _PtLDown;

            _Length = ( _Vertices[ i * 2 + 1 ] - _Vertices[ i * 2 ] ).magnitude;

            _UVs[ i * 2 ] = new Vector2( -0.5f * _Length, 0.5f * _Length );
            _UVs[ i * 2 + 1 ] = new Vector2( 0.5f * _Length, 0.5f * _Length );

            _Normals[ i * 2 ] = Vector3.forward;
            _Normals[ i * 2 + 1 ] = Vector3.forward;

            _Colors[ i * 2 ] = _Nodes[ i ].Color;
            _Colors[ i * 2 + 1 ] = _Nodes[ i ].Color;

            // fill the triangle array
            _Tri[ ( i - 1 ) * 6 + 0 ] = i * 2 - 2;
            _Tri[ ( i - 1 ) * 6 + 1 ] = i * 2 - 1;
            _Tri[ ( i - 1 ) * 6 + 2 ] = i * 2;

            _Tri[ ( i - 1 ) * 6 + 3 ] = i * 2 - 1;
            _Tri[ ( i - 1 ) * 6 + 4 ] = i * 2;
            _Tri[ ( i - 1 ) * 6 + 5 ] = i * 2 + 1;
        }

        if( Closed )       //CLOSED LINE
        {
            // end
            var _RunBack = ( _Nodes[ _Nodes.Length - 2 ].Position - _Nodes[ _Nodes.Length - 1 ].Position ).normalized;
            var _RunNext = ( _Nodes[ 0 ].Position - _Nodes[ _Nodes.Length - 1 ].Position ).normalized;
            var _Normal = ( _RunBack + _RunNext ).normalized * Width;

            var _PtLUp = _Normal;
            var _PtLDown = -_Normal;

            int _EndIndex = _Vertices.Length - 2;

            _Vertices[ _EndIndex ] = _Nodes[ _Nodes.Length - 1 ].Position + _PtLUp;
            _Vertices[ _EndIndex + 1 ] = _Nodes[ _Nodes.Length - 1 ].Position + _PtLDown;

            _Length = ( _Vertices[ _EndIndex + 1 ] - _Vertices[ _EndIndex ] ).magnitude;

            _UVs[ _EndIndex ] = new Vector2( -0.5f * _Length, 0.5f * _Length );
            _UVs[ _EndIndex + 1 ] = new Vector2( 0.5f * _Length, 0.5f * _Length );

            _Normals[ _EndIndex ] = Vector3.forward;
            _Normals[ _EndIndex + 1 ] = Vector3.forward;

            _Colors[ _EndIndex ] = _Nodes[ _Nodes.Length - 1 ].Color;
            _Colors[ _EndIndex + 1 ] = _Nodes[ _Nodes.Length - 1 ].Color;

            // triangles
            _Tri[ ( _TriCount - 1 - 3 ) * 3 + 0 ] = _VertexCount - 4;
            _Tri[ ( _TriCount - 1 - 3 ) * 3 + 1 ] = _VertexCount - 4 + 1;
            _Tri[ ( _TriCount - 1 - 3 ) * 3 + 2 ] = _VertexCount - 4 + 2;

            _Tri[ ( _TriCount - 1 - 2 ) * 3 + 0 ] = _VertexCount - 4 + 1;
            _Tri[ ( _TriCount - 1 - 2 ) * 3 + 1 ] = _VertexCount - 4 + 2;
            _Tri[ ( _TriCount - 1 - 2 ) * 3 + 2 ] = _VertexCount - 4 + 3;

            _Tri[ ( _TriCount - 1 - 1 ) * 3 + 0 ] = _VertexCount - 4 + 2;
            _Tri[ ( _TriCount - 1 - 1 ) * 3 + 1 ] = _VertexCount - 4 + 3;
            _Tri[ ( _TriCount - 1 - 1 ) * 3 + 2 ] = 0;

            _Tri[ ( _TriCount - 1 ) * 3 + 0 ] = _VertexCount - 4 + 3;
            _Tri[ ( _TriCount - 1 ) * 3 + 1 ] = 0;
            _Tri[ ( _TriCount - 1 ) * 3 + 2 ] = 1;
        }
        else //NOT CLOSED
        {
            // This direction points back from the last node, so the perpendicular is negated to
            // keep the up vertex on the same side as at the start; along +X both end up at y
            // -Width.
            var _RunNext = ( _Nodes[ _Nodes.Length - 2 ].Position - _Nodes[ _Nodes.Length - 1 ].Position ).normalized;
            var _Normal = Vector3.Cross( _RunNext, Vector3.forward ).normalized * Width;

            var _PtLUp = -_Normal;
            var _PtLDown = _Normal;

            _Vertices[ _Vertices.Length - 2 ] = _Nodes[ _Nodes.Length - 1 ].Position + _PtLUp;
            _Vertices[ _Vertices.Length - 1 ] = _Nodes[ _Nodes.Length - 1 ].Position + _PtLDown;

            _Length = ( _Vertices[ _Vertices.Length - 1 ] - _Vertices[ _Vertices.Length - 2 ] ).magnitude;

            _UVs[ _Vertices.Length - 2 ] = new Vector2( -0.5f * _Length, 0.5f * _Length );
            _UVs[ _Vertices.Length - 1 ] = new Vector2( 0.5f * _Length, 0.5f * _Length );

            _Normals[ _Vertices.Length - 2 ] = Vector3.forward;
            _Normals[ _Vertices.Length - 1 ] = Vector3.forward;

            _Colors[ _Vertices.Length - 2 ] = _Nodes[ _Nodes.Length - 1 ].Color;
            _Colors[ _Vertices.Length - 1 ] = _Nodes[ _Nodes.Length - 1 ].Color;

            // With 4 open nodes, these two triangles are (4,5,6) and (5,6,7).
            _Tri[ ( _TriCount - 2 ) * 3 + 0 ] = _VertexCount - 4;
            _Tri[ ( _TriCount - 2 ) * 3 + 1 ] = _VertexCount - 4 + 1;
            _Tri[ ( _TriCount - 2 ) * 3 + 2 ] = _VertexCount - 4 + 2;

            _Tri[ ( _TriCount - 1 ) * 3 + 0 ] = _VertexCount - 4 + 1;
            _Tri[ ( _TriCount - 1 ) * 3 + 1 ] = _VertexCount - 4 + 2;
            _Tri[ ( _TriCount - 1 ) * 3 + 2 ] = _VertexCount - 4 + 3;
        }

        // Vertices are set before triangles, so the new indices are checked against the new vertex
        // count.
        m_MeshFilter.sharedMesh.vertices = _Vertices;
        m_MeshFilter.sharedMesh.colors = _Colors;
        m_MeshFilter.sharedMesh.normals = _Normals;
        m_MeshFilter.sharedMesh.triangles = _Tri;
        m_MeshFilter.sharedMesh.uv = _UVs;
    }

    /// <summary>
    /// Gets spline bounding rect
    /// </summary>
    private Rect GetSplineRect()
    {
        // This is the XY bounding box of Nodes with z ignored; no nodes gives a zero rect.
        if( Nodes.Length < 1 )
        {
            return new Rect();
        }

        float _MinX = float.MaxValue, _MinY = float.MaxValue;
        float _MaxX = float.MinValue, _MaxY = float.MinValue;

        for( int i = 0; i < Nodes.Length; i++ )
        {
            _MinX = Mathf.Min( _MinX, Nodes[i].Position.x );
            _MinY = Mathf.Min( _MinY, Nodes[i].Position.y );

            _MaxX = Mathf.Max( _MaxX, Nodes[i].Position.x );
            _MaxY = Mathf.Max( _MaxY, Nodes[i].Position.y );
        }

        return new Rect( _MinX, _MinY, _MaxX - _MinX, _MaxY - _MinY );
    }

    /// <summary>
    /// Scale nodes to fit into new bounds
    /// </summary>
    private UISplineNode[] ScaleSplineNodesToRect( Rect _Rect, RectOffs _Border )
    {
        // Positions are written to clones, not to Nodes, and z is kept.
        UISplineNode[] _Nodes = new UISplineNode[ Nodes.Length ];

        var _SplineRect = GetSplineRect();

        for( int i = 0; i < Nodes.Length; i++ )
        {
            Vector3 _Position = Nodes[ i ].Position;

            _Position.x = GetX( _Position.x, _SplineRect, _Rect, _Border );
            _Position.y = GetY( _Position.y, _SplineRect, _Rect, _Border );

            _Nodes[ i ] = Nodes[ i ].Clone();
            _Nodes[ i ].Position = _Position;
        }

        return _Nodes;
    }

    /// <summary>
    /// Gets the X offset from _SrcX coordinat.
    /// _SrcRect - bounding rect of source spline
    /// _DstRect - bounding rect of target spline
    /// _Border - describes left, right, top, bottom borders
    /// </summary>
    private float GetX( float _SrcX, Rect _SrcRect, Rect _DstRect, RectOffs _Border )
    {
        // x in old spline border range (- inf, left)
        if( _SrcX < _Border.left )
        {
            // There are three zones. Values below Border.left (an absolute coordinate, not
            // relative to _SrcRect.x) stay put, values in the right border keep their distance
            // from the right edge, and the rest are stretched. Example with source width 100,
            // target width 200, left and right 10 and Border.horizontal 20: x 5 stays 5.
            return _SrcX;
        }

        // x in old spline border range (right, + inf)
        if( _SrcX > _SrcRect.xMax - _Border.right )
        {
            // In that example, x 95 maps to 190 + (95 - 100 + 10) = 195.
            return _DstRect.xMax - _Border.right + ( _SrcX - _SrcRect.width + _Border.right );
        }

        // In that example, x 50 gets scale (200-20)/(100-20) = 2.25 and maps to 10 + 40*2.25 =
        // 100; this is float division, so a zero divisor gives infinity or NaN rather than an
        // exception.
        float _XScale = ( _DstRect.width - _Border.horizontal ) / ( _SrcRect.width - _Border.horizontal );

        return _Border.left + ( _SrcX - _Border.left ) * _XScale;
    }

    /// <summary>
    /// Gets the Y offset from _SrcY coordinat.
    /// _SrcRect - bounding rect of source spline
    /// _DstRect - bounding rect of target spline
    /// _Border - describes left, right, top, bottom borders
    /// </summary>
    private float GetY( float _SrcY, Rect _SrcRect, Rect _DstRect, RectOffs _Border )
    {
        // y in old spline border range (- inf, top)
        if( _SrcY < _Border.top )
        {
            // This is the same three-zone mapping as GetX, applied vertically with the top and
            // bottom borders.
            return _SrcY;
        }
        
        // y in old spline border range (bottom, + inf)
        if( _SrcY > _SrcRect.yMax - _Border.bottom )
        {
            return _DstRect.yMax - _Border.bottom + ( _SrcY - _SrcRect.height + _Border.bottom );
        }

        float _YScale = ( _DstRect.height - _Border.vertical ) / ( _SrcRect.height - _Border.vertical );

        return _Border.top + ( _SrcY - _Border.top ) * _YScale;
    }

    /// <summary>
    /// Gets the intersection point between two lines.
    /// </summary>
    /// <returns>The intersection point.</returns>
    /// <param name="ps1">The first line's start point.</param>
    /// <param name="pe1">The first line's end point.</param>
    /// <param name="ps2">The second line's start point.</param>
    /// <param name="pe2">The second line's end point.</param>
    private Vector3 LineIntersectionPoint( Vector3 ps1, Vector3 pe1, Vector3 ps2, Vector3 pe2 )
    {
        // Get A,B,C of first line - points : ps1 to pe1
        float A1 = pe1.y - ps1.y;
        // Each line is written as Ax + By = C and the pair is solved by Cramer's rule. Example:
        // (-10,-3) to (0,-3) gives A1 0, B1 -10, C1 30; (3,0) to (3,10) gives A2 10, B2 0, C2 30;
        // delta is 100, and the result is (3,-3).
        float B1 = ps1.x - pe1.x;
        float C1 = A1 * ps1.x + B1 * ps1.y;

        // Get A,B,C of second line - points : ps2 to pe2
        float A2 = pe2.y - ps2.y;
        float B2 = ps2.x - pe2.x;
        float C2 = A2 * ps2.x + B2 * ps2.y;

        // Get delta and check if the lines are parallel
        float delta = A1 * B2 - A2 * B1;
        // Only an exactly zero determinant counts as parallel. In that case pe1 is returned, which
        // in UpdateMesh is the node offset along the back normal, the plain perpendicular offset
        // for a straight run.
        if( delta == 0 )
            return new Vector3( pe1.x, pe1.y, 0 );

        // now return the intersection point
        return new Vector3( ( B2 * C1 - B1 * C2 ) / delta,
                                            ( A1 * C2 - A2 * C1 ) / delta,
                                            0 );
    }

    protected void OnWillRenderObject()
    {
        if( m_MaterialDescr != null )
        {
            m_MaterialDescr.Apply();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if( m_MaterialDescr != null )
        {
            UIRender.DeallocMaterial( m_MaterialDescr );
        }
    }

    private MeshFilter m_MeshFilter;                                      // Mesh filter component
    private MeshRenderer m_MeshRenderer;                                  // Mesh renderer component

    /// <summary>
    /// Allocated in Create, applied in OnWillRenderObject and released in OnDestroy.
    /// </summary>
    private UIMaterial m_MaterialDescr;
}
