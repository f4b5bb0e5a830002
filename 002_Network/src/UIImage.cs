/*
 * Draws one sprite from a texture atlas as a Unity mesh for a UI node. The current style and state
 * pick an image, and UpdateSprite registers for it with AtlasManager. AtlasManager reports back
 * through OnSpriteUpdate, which stores the sprite and calls BuildMesh. BuildMesh fits the sprite
 * into the node with ComputeBounding and then builds a stretched, tiled or mirrored-tile mesh,
 * depending on the scale mode. The sprite's link, enabled and on-screen counters are kept balanced
 * by property setters across sprite swaps, enable/disable and destruction, and the material is
 * taken from and given back to UIRender each time it is rebuilt.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Pooled UI node that renders its style's sprite into a MeshFilter/MeshRenderer pair, which it
/// adds only while there is a non-empty mesh to show.
/// </summary>
[UIPool.PoolType]
public class UIImage : UINode
{
	/// <summary>
	/// Smallest width or height, in local units, kept for the stretchable centre of the nine-slice
	/// mesh; if the borders plus this exceed the bounding size, the borders are shrunk in
	/// proportion.
	/// </summary>
	private const float MIN_INNER_BORDER_SIZE = 10;

	/// <summary>
	/// Raised at the end of every OnSpriteUpdate, after any mesh rebuild, whether the new sprite is
	/// valid, invalid or null.
	/// </summary>
	public event Action OnSpriteStateChanged;

	/// <summary>
	/// Shorthand for the Normal state, not a frame, counted as on screen.
	/// </summary>
	public static UIImage Create( UINode _Group, string _ID, Rect _Rect, UIStyle _Style )
	{
		return Create( _Group, _ID, _Rect, UIStyleStateType.Normal, false, _Style, true );
	}

	public static UIImage Create( UINode _Group, string _ID, Rect _Rect, UIStyleStateType _StyleState, UIStyle _Style )
	{
		return Create( _Group, _ID, _Rect, _StyleState, false, _Style, true );
	}

	/// <summary>
	/// Takes an object from UITools.CreateObject and then runs the instance Create, which loads the
	/// sprite and subscribes to screen updates.
	/// </summary>
	public static UIImage Create( UINode _Group, string _ID, Rect _Rect, UIStyleStateType _StyleState, bool _IsFrame, UIStyle _Style, bool _AlwaysOnScreen = true )
	{
		UIImage _Result = UITools.CreateObject< UIImage >( _Group, _ID );
		_Result.Create( _Rect, _StyleState, _IsFrame, _Style, _AlwaysOnScreen );
		return _Result;
	}

	/// <summary>
	/// Records whether this image counts toward the sprite's EnabledCounter; the early return on an
	/// unchanged value keeps increments and decrements paired. With no sprite only the flag
	/// changes, and the Sprite setter adds the count when a sprite is assigned.
	/// </summary>
	private bool SpriteEnabled
	{
		get
		{
			return m_SpriteEnabled;
		}
		set
		{
			if( m_SpriteEnabled == value )
				return;
			if( Sprite != null )
			{
				if( value )
					Sprite.EnabledCounter++;
				else
					Sprite.EnabledCounter--;
			}
			m_SpriteEnabled = value;
		}
	}

	/// <summary>
	/// Same scheme as SpriteEnabled, for the sprite's OnScreenCounter.
	/// </summary>
	public bool SpriteOnScreen
	{
		get
		{
			return m_SpriteOnScreen;
		}
		set
		{
			if( m_SpriteOnScreen == value )
				return;
			if( Sprite != null )
			{
				if( value )
					Sprite.OnScreenCounter++;
				else
					Sprite.OnScreenCounter--;
			}
			m_SpriteOnScreen = value;
		}
	}

	/// <summary>
	/// Moves the OnValidChanged subscription and every counter this image holds from the old sprite
	/// to the new one. Example: enabled and on screen, swapping A for B lowers A's LinkCounter,
	/// EnabledCounter and OnScreenCounter by one each and raises B's by one each. Assigning the
	/// same sprite returns early, so nothing is counted twice.
	/// </summary>
	protected UIAtlasRect Sprite
	{
		get
		{
			return m_Sprite;
		}
		set
		{
			if( m_Sprite == value )
				return;
			if( m_Sprite != null )
			{
				m_Sprite.OnValidChanged -= OnSpriteUpdate;
				m_Sprite.LinkCounter--;
				if( SpriteEnabled )
					m_Sprite.EnabledCounter--;
				if( SpriteOnScreen )
					m_Sprite.OnScreenCounter--;
			}
			m_Sprite = value;
			if( value != null )
			{
				value.OnValidChanged += OnSpriteUpdate;
				value.LinkCounter++;
				if( SpriteEnabled )
					value.EnabledCounter++;
				if( SpriteOnScreen )
					value.OnScreenCounter++;
			}
		}
	}

	public bool ImageIsValid
	{
		get
		{
			return Sprite != null && Sprite.Valid;
		}
	}

	/// <summary>
	/// Dereferences Sprite without a check; in the shown code it is reached only through
	/// LoadMaterial, after UpdateMaterial has confirmed Sprite is set.
	/// </summary>
	protected virtual Texture Texture
	{
		get
		{
			return Sprite.Atlas == null ? null : Sprite.Atlas.Texture;
		}
	}

	/// <summary>
	/// Only a different style reference requests a new sprite; changes made inside the same style
	/// object need UpdateSprite, as ChangeReflectType does.
	/// </summary>
	public UIStyle Style
	{
		get
		{
			return m_Style;
		}
		set
		{
			if( m_Style == value )
				return;
			m_Style = value;
			UpdateSprite();
		}
	}

	public UIStyleStateType State
	{
		get
		{
			return m_State;
		}
		set
		{
			UIStyleStateType _Prev = m_State;
			m_State = value;
			if( m_State != _Prev )
				UpdateSprite();
		}
	}

	/// <summary>
	/// Adds TouchDown so OnProcessEvent receives presses to test against the image area.
	/// </summary>
	public override UIEventType SupportEvents
	{
		get
		{
			return base.SupportEvents | UIEventType.TouchDown;
		}
	}

	/// <summary>
	/// Unity calls this for each camera that is about to render the visible renderer, which
	/// reapplies the material descriptor's settings just before drawing.
	/// </summary>
	protected virtual void OnWillRenderObject()
	{
		if( m_MaterialDescr != null )
			m_MaterialDescr.Apply();
	}

	/// <summary>
	/// Stores style, frame flag and state before UpdateSprite reads them. No sprite is requested
	/// when the style is null, or when it is UIStyle.none with no sprite request in its normal
	/// state. With _AlwaysOnScreen false, the on-screen count is left for the caller to set through
	/// SpriteOnScreen.
	/// </summary>
	public virtual void Create( Rect _Rect, UIStyleStateType _StyleState, bool _IsFrame, UIStyle _Style, bool _AlwaysOnScreen = true )
	{
		base.Create( _Rect );
		m_Style		= _Style;
		m_IsFrame	= _IsFrame;
		m_State		= _StyleState;
		
		if( m_Style != null && ( m_Style != UIStyle.none || m_Style.StateNormal.SpriteRequest != null ) )
			UpdateSprite();
		
		SpriteEnabled = true;
		if( _AlwaysOnScreen )
			SpriteOnScreen = true;

		// Pixel-perfect meshes depend on screen metrics; DoDestroy removes this handler.
		UIRender.OnUpdateScreen += UpdateScreen;
	}

	/// <summary>
	/// Enabling the node counts it again toward the sprite's EnabledCounter.
	/// </summary>
	protected override void DoEnable()
	{
		base.DoEnable();
		SpriteEnabled = true;
	}

	protected override void DoDisable()
	{
		base.DoDisable();
		SpriteEnabled = false;
	}

	/// <summary>
	/// A TouchDown is claimed only when a mesh exists and the point lies inside the node's local
	/// rect. For a frame, the point must also lie outside the inner area, so presses on the hole
	/// are not claimed. Base processing runs in either case, unless the node is null, inactive or
	/// ignoring events.
	/// </summary>
	public override void OnProcessEvent( UIEvent _Event )
	{
		if( this.IsNULL() || !gameObject.activeSelf || IgnoreEvents )
			return;
		if( _Event.ClearType == UIEventType.TouchDown && m_MeshFilter != null )
		{
			Vector2 _T = _Event.GetLocalPosition( transform );
			if( RectInLCS.Contains( _T ) )
			{
				// Removing the style's Border from the rect leaves the inner area of a frame; a
				// touch there gives false and is not claimed.
				bool _Correct = m_IsFrame ? !m_Style.Border.Remove( RectInLCS ).Contains( _T ) : true;
				if( _Correct )
				{
					SetHotControlAndFocusControl();
					UseEvent( _Event );
				}
			}
		}
		base.OnProcessEvent( _Event );
	}

	protected override void DoAwake()
	{
		base.DoAwake();
		// Marks the node as owning meshes.
		HasMeshes = true;
	}

	/// <summary>
	/// Releases the mesh data and the material. Setting Sprite to null returns this image's
	/// counters and drops the OnValidChanged subscription, and Unregister stops any pending atlas
	/// callback.
	/// </summary>
	protected override void DoDestroy()
	{
		base.DoDestroy();
		UIRender.OnUpdateScreen -= UpdateScreen;
		if( m_MeshFilter != null && m_MeshFilter.sharedMesh != null )
			m_MeshFilter.sharedMesh.Clear();
		if( m_MaterialDescr != null )
			UIRender.DeallocMaterial( m_MaterialDescr );
		m_MaterialDescr = null;
		Sprite = null;
		AtlasManager.instance.Unregister( OnSpriteUpdate );
	}

	/// <summary>
	/// Rewrites every vertex colour in place, without rebuilding geometry. The shader is swapped
	/// when opacity changes: with an RGB24 sprite and alpha going from 1 to 0.5, ObjectColorOpaque
	/// becomes false, so an Opaque material is replaced by a Blend one through UpdateMaterial. The
	/// renderer is hidden while alpha is about 0.
	/// </summary>
	public override void UpdateColor( Color _ColorParent )
	{
		base.UpdateColor( _ColorParent );
		Color	_ObjectColor = GetObjectColor();
		if( m_MeshFilter != null && m_MeshFilter.sharedMesh != null && m_Colors != null )
		{
			for( int i = 0; i < m_Colors.Length; ++i )
				m_Colors[ i ] = _ObjectColor;
			m_MeshFilter.sharedMesh.colors = m_Colors;
		}
			if( m_MaterialDescr != null && Sprite != null && m_Style != null )
			{
				if( m_MaterialDescr is UISimpleMaterial )
				{
					UISimpleMaterial	Mtl						= m_MaterialDescr as UISimpleMaterial;
					bool				ObjectColorOpaque		= Sprite.Format == TextureFormat.RGB24 && Mathf.Approximately( _ObjectColor.a, 1 );
					if( Mtl.ShaderType == UIShaderType.Opaque && !ObjectColorOpaque )
						UpdateMaterial();
					else
					if( Mtl.ShaderType == UIShaderType.Blend && ObjectColorOpaque )
						UpdateMaterial();
				}
			}
		if( m_MeshRenderer != null )
			m_MeshRenderer.enabled = !Mathf.Approximately( _ObjectColor.a, 0 );
	}

	/// <summary>
	/// Only a change of width or height rebuilds the mesh.
	/// </summary>
	protected override void UpdateSizes( Rect _Prev, Rect _New )
	{
		base.UpdateSizes( _Prev, _New );
		if( _Prev.width != _New.width || _Prev.height != _New.height )
			BuildMesh();
	}

	/// <summary>
	/// Attributes reach the material through GetAttributes in LoadMaterial, so the material is
	/// allocated again.
	/// </summary>
	public override void AttachAttribute( int _TypeID, UIAttribute _Attribute )
	{
		base.AttachAttribute( _TypeID, _Attribute );
		UpdateMaterial();
	}

	/// <summary>
	/// Writes the reflect type into the style's own state object rather than into a copy held here,
	/// then reloads the sprite so the mesh is rebuilt with the new mirroring.
	/// </summary>
	public void ChangeReflectType( UIReflectType _ReflectType, UIStyleStateType _StyleStateType )
	{
		if( m_Style != null )
		{
			if( m_Style.GetReflectType( _StyleStateType ) != _ReflectType )
			{
				m_Style.GetStyleState( _StyleStateType ).ReflectType = _ReflectType;
				UpdateSprite();
			}
		}
	}

	/// <summary>
	/// Pixel-perfect borders and tiles use UICamera.pixelSize, so such meshes are rebuilt when the
	/// screen is updated.
	/// </summary>
	private void UpdateScreen()
	{
		if( m_Style != null && m_Style != UIStyle.none && m_Style.PixelPerfect )
			BuildMesh();
	}

	/// <summary>
	/// Always gives the current material back to UIRender. A new one is allocated only when a
	/// sprite, a style other than none and a renderer all exist; otherwise the image is left with
	/// no material descriptor.
	/// </summary>
	private void UpdateMaterial()
	{
		if( m_MaterialDescr != null )
			UIRender.DeallocMaterial( m_MaterialDescr );
		m_MaterialDescr = null;
		if( Sprite != null && m_Style != null && m_Style != UIStyle.none && m_MeshRenderer != null )
		{
			m_MaterialDescr				= UIRender.AllocMaterial( LoadMaterial() );
			m_MeshRenderer.sharedMaterial	= m_MaterialDescr.Material;
		}
	}

	/// <summary>
	/// Reapplies texture coordinates from the stored sprite-relative UVs and the current GetUV
	/// rect, leaving the vertex positions unchanged.
	/// </summary>
	private void UpdateTexCoords()
	{
		if( m_MeshFilter != null && m_MeshFilter.sharedMesh != null )
			m_MeshFilter.sharedMesh.uv = BuildUVs( m_sUVs, GetUV() );
	}

	/// <summary>
	/// Drops the material, the sprite and its counters, and the old atlas callback, then registers
	/// for the image or sprite request of the current state. When there is neither, the mesh and
	/// its components are destroyed immediately, except while the node is being destroyed.
	/// </summary>
	protected void UpdateSprite()
	{
		if( m_MaterialDescr != null )
			UIRender.DeallocMaterial( m_MaterialDescr );
		m_MaterialDescr = null;
		Sprite = null;
		AtlasManager.instance.Unregister( OnSpriteUpdate );
		if( m_Style != null && ( !string.IsNullOrEmpty( m_Style.GetStyleState( m_State ).ImageName ) || m_Style.GetStyleState( m_State ).SpriteRequest != null ) )
		{
			UIStyleState	_StyleState	= m_Style.GetStyleState( m_State );
			AtlasManager.instance.Register( _StyleState.ImageName, _StyleState.ScaleMode, _StyleState.SpriteRequest, OnSpriteUpdate, false );
		}
		else
		if( !Destroying )
		{
			if( m_MeshFilter != null )
			{
				if( m_MeshFilter.sharedMesh != null )
					DestroyImmediate( m_MeshFilter.sharedMesh );
				DestroyImmediate( m_MeshFilter );
			}
			if( m_MeshRenderer != null )
				DestroyImmediate( m_MeshRenderer );
		}
	}

	/// <summary>
	/// Receives the sprite both from AtlasManager and from the sprite's OnValidChanged event. The
	/// renderer is shown only for a valid sprite, and only then is the mesh rebuilt.
	/// </summary>
	protected virtual void OnSpriteUpdate( UIAtlasRect _Sprite )
	{
		Sprite = _Sprite;
		if( m_MeshRenderer != null )
			m_MeshRenderer.enabled = Sprite != null && Sprite.Valid;
		if( Sprite != null && Sprite.Valid )
			BuildMesh();
		if( OnSpriteStateChanged != null )
			OnSpriteStateChanged();
	}

	/// <summary>
	/// Computes the bounding, adds the mesh components and mesh only as needed, refreshes the
	/// material and fills the mesh arrays. Whenever no vertices result (invalid sprite, zero-size
	/// bounding or an unhandled scale mode), the components are destroyed instead.
	/// </summary>
	protected virtual void BuildMesh()
	{
		int _CreatedVertexesCount = 0;
		if( m_Sprite != null && m_Sprite.Valid )
		{
			m_Bounding = ComputeBounding( RectInLCS, m_State, m_Style.GetScaleMode( m_State ), m_Style );
			if( m_Bounding.width > 0 && m_Bounding.height > 0 )
			{
				if( m_MeshFilter == null )
					m_MeshFilter = gameObject.AddComponent< MeshFilter >();
				if( m_MeshRenderer == null )
					m_MeshRenderer = gameObject.AddComponent< MeshRenderer >();
				if( m_MeshFilter.sharedMesh == null )
					m_MeshFilter.sharedMesh = new Mesh();
				// Must run after the renderer exists, because UpdateMaterial assigns its
				// sharedMaterial.
				UpdateMaterial();
				_CreatedVertexesCount = BuildMeshArrays();
				Color _ObjectColor = GetObjectColor();
				m_MeshRenderer.enabled = !Mathf.Approximately( _ObjectColor.a, 0 );
			}
		}
		if( _CreatedVertexesCount == 0 )
		{
			if( !Destroying )
			{
				if( m_MeshFilter != null )
				{
					if( m_MeshFilter.sharedMesh != null )
						DestroyImmediate( m_MeshFilter.sharedMesh );
					DestroyImmediate( m_MeshFilter );
				}
				if( m_MeshRenderer != null )
					DestroyImmediate( m_MeshRenderer );
			}
		}
		else
			UITools.LogMeshVertices( GetType(), _CreatedVertexesCount );
	}

	/// <summary>
	/// Places the sprite inside _Rect according to the scale mode; StretchToFill and both tile
	/// modes fall through and use _Rect unchanged. Example for ScaleToFit with a 200x100 rect and a
	/// 50x50 sprite: matching the width gives a height of 200, which is too tall, so the size
	/// becomes 100x100 and x is offset by (200-100)/2 = 50.
	/// </summary>
	private Rect ComputeBounding( Rect _Rect, UIStyleStateType _StyleState, UIScaleMode _ScaleMode, UIStyle _Style )
	{
		if( _ScaleMode == UIScaleMode.ScaleToFit )
		{
			if( Sprite == null )
				return _Rect;
			UISize _Size = GetSpriteSize( m_Style, m_State );
			_Size.height	*= _Rect.width / _Size.width;
			_Size.width		= _Rect.width;
			if( _Size.height > _Rect.height )
			{
				_Size.width		*= _Rect.height / _Size.height;
				_Size.height	= _Rect.height;
			}
			return new Rect( _Rect.x + ( _Rect.width - _Size.width ) * 0.5f + _Style.ContentOffset.x,
							 _Rect.y + ( _Rect.height - _Size.height ) * 0.5f + _Style.ContentOffset.y,
							 _Size.width,
							 _Size.height );
		}
		else
		if( _ScaleMode == UIScaleMode.PixelPerfect )
		{
			if( Sprite == null )
				return _Rect;
			UISize _Size = GetSpriteSize( m_Style, m_State );
			return new Rect( UITools.GetHorzOffset( _Rect, _Size.width, _Style.Alignment ) + _Style.ContentOffset.x,
							 UITools.GetVertOffset( _Rect, _Size.height, _Style.Alignment ) + _Style.ContentOffset.y,
							 _Size.width,
							 _Size.height );
		}
		else
		if( _ScaleMode == UIScaleMode.ScaleToFill )
		{
			if( Sprite == null )
				return _Rect;
			UISize _Size = GetSpriteSize( m_Style, m_State );
			_Size.height	*= _Rect.width / _Size.width;
			_Size.width		= _Rect.width;
			if( _Size.height < _Rect.height )
			{
				_Size.width		*= _Rect.height / _Size.height;
				_Size.height	= _Rect.height;
			}
			return new Rect( _Rect.x + ( _Rect.width - _Size.width ) * 0.5f + _Style.ContentOffset.x,
							 _Rect.y + ( _Rect.height - _Size.height ) * 0.5f + _Style.ContentOffset.y,
							 _Size.width,
							 _Size.height );
		}
		return _Rect;
	}

	/// <summary>
	/// Selects the mesh builder for the scale mode; a return of 0 makes BuildMesh remove the mesh
	/// components.
	/// </summary>
	private int BuildMeshArrays()
	{
		if( m_Style != null )
			if( m_Style != UIStyle.none || m_Style.StateNormal.SpriteRequest != null )
				if( Sprite != null )
					switch( m_Style.GetScaleMode( m_State ) )
					{
						case UIScaleMode.StretchToFill:
						case UIScaleMode.ScaleToFit:
						case UIScaleMode.PixelPerfect:
						case UIScaleMode.ScaleToFill:
							return BuildMeshArraysForScaleMode();
						case UIScaleMode.RepeatedTile:
							return BuildMeshArraysForRepeatedTileMode();
						case UIScaleMode.MirroredTile:
							return BuildMeshArraysForMirroredTileMode();
					}
		return 0;
	}

	/// <summary>
	/// Overridable source of the sprite's pixel rect, used for border and tile sizes.
	/// </summary>
	protected virtual Rect GetPixelRect()
	{
		return Sprite.GetPixelRect();
	}

	/// <summary>
	/// Overridable source of the sprite's size, as used by ComputeBounding.
	/// </summary>
	protected virtual UISize GetSpriteSize( UIStyle _Style, UIStyleStateType _State )
	{
		return _Style.GetSpriteSize( _State );
	}

	/// <summary>
	/// Overridable source of the atlas UV rect into which BuildUVs maps 0..1 coordinates.
	/// </summary>
	protected virtual Rect GetUV()
	{
		return Sprite.GetUV();
	}

	/// <summary>
	/// Builds a nine-slice grid of up to 4x4 vertices. The border cells keep their size and the
	/// middle row and column stretch. BordersScale converts style border units to local units when
	/// the style is pixel perfect.
	/// </summary>
	private int BuildMeshArraysForScaleMode()
	{
		Rect				UVs						= GetPixelRect();
		RectOffs			Borders					= new RectOffs( 
																	m_Style.Border.left,
																	m_Style.Border.right,
																	m_Style.Border.top,
																	m_Style.Border.bottom );

		float				BordersScale	 		= m_Style.PixelPerfect ? Sprite.Scale / UICamera.pixelSize : 1.0f;

		// Example: bounding width 30, Borders.horizontal 40, BordersScale 1: 40+10 > 30, so Factor
		// = 30/50 = 0.6 and the left and right borders are each scaled by 0.6.
		if( Borders.horizontal * BordersScale + MIN_INNER_BORDER_SIZE > m_Bounding.width )
		{
			float	Factor		= m_Bounding.width / ( Borders.horizontal * BordersScale + MIN_INNER_BORDER_SIZE );
			Borders.left		= Borders.left * Factor;
			Borders.right		= Borders.right * Factor;
		}

		if( Borders.vertical * BordersScale + MIN_INNER_BORDER_SIZE > m_Bounding.height )
		{
			float	Factor		= m_Bounding.height / ( Borders.vertical * BordersScale + MIN_INNER_BORDER_SIZE );
			Borders.top			= Borders.top * Factor;
			Borders.bottom		= Borders.bottom * Factor;
		}

		float				BX0 					= Borders.left;
		float				BX1 					= m_Bounding.width - Borders.horizontal * BordersScale;
		float				BX2 					= Borders.right;

		float				BY0						= Borders.top;
		float				BY1						= m_Bounding.height - Borders.vertical * BordersScale;
		float				BY2						= Borders.bottom;

		// UW and UH are the pixel width and height of the sprite's stretchable centre.
		float				UW						= UVs.width - Borders.horizontal * Sprite.Scale;
		float				UH						= UVs.height - Borders.vertical * Sprite.Scale;

		float[]				X						= new float[ 4 ]
															{
																0,
																BX0 * BordersScale,
																BX0 * BordersScale + BX1,
																BX0 * BordersScale + BX1 + BX2 * BordersScale
															};

		float[]				Sx						= new float[ 4 ]
															{
																0,
																BX0 * Sprite.Scale,
																BX0 * Sprite.Scale + UW,
																BX0 * Sprite.Scale + UW + BX2 * Sprite.Scale
															};

		float[]				Y						= new float[ 4 ]
															{
																0,
																BY0 * BordersScale,
																BY0 * BordersScale + BY1,
																BY0 * BordersScale + BY1 + BY2 * BordersScale
															};

		// Sy runs from the full height down to zero, so the first Y line takes the top of the
		// sprite's v range.
		float[]				Sy						= new float[ 4 ]
															{
																BY2 * Sprite.Scale + UH + BY0 * Sprite.Scale,
																BY2 * Sprite.Scale + UH,
																BY2 * Sprite.Scale,
																0
															};

		// Moves positions into the bounding rect and turns pixel offsets into 0..1 fractions of
		// the sprite.
		for( int i = 0; i < 4; ++i )
		{
			X[ i ] += m_Bounding.x;
			Y[ i ] += m_Bounding.y;
			Sx[ i ] /= UVs.width;
			Sy[ i ] /= UVs.height;
		}

		// Each entry holds a vertex position in x,y and its sprite-relative UV in z,w.
		List<Vector4>		_Grid					= new List< Vector4 >();
		int					HasMiddleVertexLineX	= -1;
		int					HasMiddleVertexLineY	= -1;

		// Appends one line of vertices and skips zero-width columns, such as a zero border. With
		// all borders non-zero it adds four vertices and records the middle column as 1; with no
		// left border it adds three and records column 0.
		Action< int >		TryAddLine				= delegate( int _Line )
														{
															int _StartCnt = _Grid.Count;
															for( int i = 1; i < 4; ++i )
																if( X[ i ] > X[ i - 1 ] )
																{
																	if( _Grid.Count == _StartCnt )
																		_Grid.Add( new Vector4( X[ i - 1 ], Y[ _Line ], Sx[ i - 1 ], Sy[ _Line ] ) );
																	_Grid.Add( new Vector4( X[ i ], Y[ _Line ], Sx[ i ], Sy[ _Line ] ) );
																	if( i == 2 )
																		HasMiddleVertexLineX = _Grid.Count - _StartCnt - 2;
																}
														};
		// Same skipping for rows; RowsCount counts cells, not vertex lines, and
		// HasMiddleVertexLineY records the index of the centre row.
		int					RowsCount				= 0;
		for( int i = 1; i < 4; ++i )
			if( Y[ i ] > Y[ i - 1 ] )
			{
				if( _Grid.Count == 0 )
					TryAddLine( i - 1 );
				TryAddLine( i );
				RowsCount++;
				if( i == 2 )
					HasMiddleVertexLineY = RowsCount - 1;
			}
		if( _Grid.Count > 0 )
		{
			// Vertices per line minus one. Example: 16 vertices over 3 rows gives 16/4-1 = 3
			// columns.
			int	ColumnsCount	= _Grid.Count / ( RowsCount + 1 ) - 1;
			m_Colors			= new Color[ _Grid.Count ];
			m_dUVs				= new Vector2[ _Grid.Count ];
			m_sUVs				= new Vector2[ _Grid.Count ];
			Vector3[]	Vertices = new Vector3[ _Grid.Count ];
			int[]		Triangles = new int[ RowsCount * ColumnsCount * 3 * 2 ];
			Color		ObjectColor	= GetObjectColor();
			for( int i = 0; i < _Grid.Count; ++i )
			{
				Vertices[ i ] = new Vector3( _Grid[ i ].x, _Grid[ i ].y, 0 );
				m_Colors[ i ] = ObjectColor;
				m_sUVs[ i ] = new Vector2( _Grid[ i ].z, _Grid[ i ].w );
			}

			Reflect( m_Style.GetReflectType( m_State ), Vertices );

			// For frames, the centre cell's six indices all repeat one vertex, giving degenerate
			// triangles; the centre stays empty while the index array keeps a fixed length.
			for( int i = 0; i < RowsCount; ++i )
				for( int j = 0; j < ColumnsCount; ++j )
					if( m_IsFrame && HasMiddleVertexLineX == j && HasMiddleVertexLineY == i )
					{
						Triangles[ ( i * ColumnsCount + j ) * 6 + 0 ] = i * ( ColumnsCount + 1 ) + j;
						Triangles[ ( i * ColumnsCount + j ) * 6 + 1 ] = i * ( ColumnsCount + 1 ) + j;
						Triangles[ ( i * ColumnsCount + j ) * 6 + 2 ] = i * ( ColumnsCount + 1 ) + j;
						Triangles[ ( i * ColumnsCount + j ) * 6 + 3 ] = i * ( ColumnsCount + 1 ) + j;
						Triangles[ ( i * ColumnsCount + j ) * 6 + 4 ] = i * ( ColumnsCount + 1 ) + j;
						Triangles[ ( i * ColumnsCount + j ) * 6 + 5 ] = i * ( ColumnsCount + 1 ) + j;
					}
					else
					{
						// Two triangles per cell: the top-left, the vertex below it and its right
						// neighbour, then the right neighbour, the vertex below and the vertex
						// diagonally below.
						Triangles[ ( i * ColumnsCount + j ) * 6 + 0 ] = i * ( ColumnsCount + 1 ) + j;
						Triangles[ ( i * ColumnsCount + j ) * 6 + 1 ] = i * ( ColumnsCount + 1 ) + j + ( ColumnsCount + 1 );
						Triangles[ ( i * ColumnsCount + j ) * 6 + 2 ] = i * ( ColumnsCount + 1 ) + j + 1;
						Triangles[ ( i * ColumnsCount + j ) * 6 + 3 ] = i * ( ColumnsCount + 1 ) + j + 1;
						Triangles[ ( i * ColumnsCount + j ) * 6 + 4 ] = i * ( ColumnsCount + 1 ) + j + ( ColumnsCount + 1 );
						Triangles[ ( i * ColumnsCount + j ) * 6 + 5 ] = i * ( ColumnsCount + 1 ) + j + ( ColumnsCount + 1 ) + 1;
					}

			// Clearing first stops the old triangle indices from being checked against a new
			// vertex array of a different length.
			m_MeshFilter.sharedMesh.Clear();
			m_MeshFilter.sharedMesh.vertices = Vertices;
			m_MeshFilter.sharedMesh.uv = BuildUVs( m_sUVs, GetUV() );
			m_MeshFilter.sharedMesh.colors = m_Colors;
			m_MeshFilter.sharedMesh.triangles = Triangles;
			m_MeshFilter.sharedMesh.bounds = new Bounds( m_Bounding.center, new Vector3( m_Bounding.width, m_Bounding.height, 0 ) );
			return Vertices.Length;
		}
		return 0;
	}

	/// <summary>
	/// Tiles whole sprites from the bounding origin with four separate vertices per tile. Example:
	/// pixel width 64 and Scale 2 give W = 32; a bounding width of 100 needs CountX = 4, and the
	/// last tile is cut to 4 units with a u width of 4/32 = 0.125.
	/// </summary>
	private int BuildMeshArraysForRepeatedTileMode()
	{
		Rect			UVs					= GetPixelRect();
		float			Scale				= m_Style.PixelPerfect ? UICamera.pixelSize : Sprite.Scale;
		float			W					= UVs.width / Scale;
		float			H					= UVs.height / Scale;
		int				CountX				= Mathf.CeilToInt( m_Bounding.width / W );
		int				CountY				= Mathf.CeilToInt( m_Bounding.height / H );
		int				Cnt							= CountY * CountX * 4;
		Vector3[]		Vertices			= new Vector3[ Cnt ];
		m_Colors							= new Color[ Cnt ];
		m_sUVs								= new Vector2[ Cnt ];
		m_dUVs								= new Vector2[ Cnt ];
		int[]			Triangles			= new int[ CountY * CountX * 6 ];
		Color			ObjectColor			= GetObjectColor();

		// Tiles are indexed row by row (x + y*CountX) even though x is the outer loop.
		for( int x = 0; x < CountX; ++x )
			for( int y = 0; y < CountY; ++y )
			{
				int _SquareIndex											= x + y * CountX;
				Rect _Rect													= new Rect( x * W, y * H, W, H );
				Rect _AdjustedUVs											= new Rect( 0, 0, 1, 1 );
				if( _Rect.xMax > m_Bounding.width )
				{
					float _q												= ( m_Bounding.width - _Rect.xMin ) / _Rect.width;
					_Rect.width												= m_Bounding.width - _Rect.xMin;
					_AdjustedUVs.width										= _q;
				}
				// A cut tile keeps the v range from 1-q up to 1, matching the flipped v used for
				// the vertices below.
				if( _Rect.yMax > m_Bounding.height )
				{
					float _q												= ( m_Bounding.height - _Rect.yMin ) / _Rect.height;
					_Rect.height											= m_Bounding.height - _Rect.yMin;
					_AdjustedUVs.height										= _q;
					_AdjustedUVs.y											= 1 - _q;
				}
				Vertices[ _SquareIndex * 4 + 0 ]							= new Vector3( m_Bounding.x + _Rect.xMin, m_Bounding.y + _Rect.yMin );
				Vertices[ _SquareIndex * 4 + 1 ]							= new Vector3( m_Bounding.x + _Rect.xMin, m_Bounding.y + _Rect.yMax );
				Vertices[ _SquareIndex * 4 + 2 ]							= new Vector3( m_Bounding.x + _Rect.xMax, m_Bounding.y + _Rect.yMax );
				Vertices[ _SquareIndex * 4 + 3 ]							= new Vector3( m_Bounding.x + _Rect.xMax, m_Bounding.y + _Rect.yMin );
				m_Colors[ _SquareIndex * 4 + 0 ]							= m_Colors[ _SquareIndex * 4 + 1 ] = m_Colors[ _SquareIndex * 4 + 2 ] = m_Colors[ _SquareIndex * 4 + 3 ] = ObjectColor;
				m_sUVs[ _SquareIndex * 4 + 0 ]								= ( Vector2 )new Vector3( _AdjustedUVs.xMin, _AdjustedUVs.yMax, 0 );
				m_sUVs[ _SquareIndex * 4 + 1 ]								= ( Vector2 )new Vector3( _AdjustedUVs.xMin, _AdjustedUVs.yMin, 0 );
				m_sUVs[ _SquareIndex * 4 + 2 ]								= ( Vector2 )new Vector3( _AdjustedUVs.xMax, _AdjustedUVs.yMin, 0 );
				m_sUVs[ _SquareIndex * 4 + 3 ]								= ( Vector2 )new Vector3( _AdjustedUVs.xMax, _AdjustedUVs.yMax, 0 );
				// Winding for each quad: 0,1,3 then 3,1,2.
				Triangles[ _SquareIndex * 6 + 0 ]							= _SquareIndex * 4 + 0;
				Triangles[ _SquareIndex * 6 + 1 ]							= _SquareIndex * 4 + 1;
				Triangles[ _SquareIndex * 6 + 2 ]							= _SquareIndex * 4 + 3;
				Triangles[ _SquareIndex * 6 + 3 ]							= _SquareIndex * 4 + 3;
				Triangles[ _SquareIndex * 6 + 4 ]							= _SquareIndex * 4 + 1;
				Triangles[ _SquareIndex * 6 + 5 ]							= _SquareIndex * 4 + 2;
			}

		Reflect( m_Style.GetReflectType( m_State ), Vertices );

		m_MeshFilter.sharedMesh.Clear();
		m_MeshFilter.sharedMesh.vertices		= Vertices;
		m_MeshFilter.sharedMesh.uv				= BuildUVs( m_sUVs, GetUV() );
		m_MeshFilter.sharedMesh.colors			= m_Colors;
		m_MeshFilter.sharedMesh.triangles		= Triangles;
		m_MeshFilter.sharedMesh.bounds			= new Bounds( m_Bounding.center, new Vector3( m_Bounding.width, m_Bounding.height, 0 ) );
		return Vertices.Length;
	}

	/// <summary>
	/// Mirrored tiling shares a (CountX+1) x (CountY+1) vertex grid. The u and v values alternate
	/// between 0 and 1 per grid line, so each tile is the mirror image of its neighbours.
	/// </summary>
	private int BuildMeshArraysForMirroredTileMode()
	{
		Rect				UVs						= GetPixelRect();
		float				Scale					= m_Style.PixelPerfect ? UICamera.pixelSize : Sprite.Scale;
		float				W						= UVs.width / Scale;
		float				H						= UVs.height / Scale;
		int					CountX					= Mathf.CeilToInt( m_Bounding.width / W );
		int					CountY					= Mathf.CeilToInt( m_Bounding.height / H );
		int					Cnt						= CountY * CountX * 4;
		Vector3[]			Vertices				= new Vector3[ Cnt ];
		m_Colors									= new Color[ Cnt ];
		m_sUVs										= new Vector2[ Cnt ];
		m_dUVs										= new Vector2[ Cnt ];
		int[]				Triangles				= new int[ CountY * CountX * 6 ];
		Color				ObjectColor				= GetObjectColor();

		// The loops run one past the last tile to produce the closing grid line; only vertices
		// inside the tile range emit triangles.
		for( int y = 0; y <= CountY; ++y )
			for( int x = 0; x <= CountX; ++x )
			{
				int _Index															= y * ( CountX + 1 ) + x;
				Vertices[ _Index ]													= new Vector3( m_Bounding.xMin + x * W, m_Bounding.yMin + y * H );
				m_Colors[ _Index ]													= ObjectColor;
				m_sUVs[ _Index ]													= new Vector2( x % 2 == 0 ? 0 : 1, y % 2 == 0 ? 1 : 0 );
				if( x < CountX && y < CountY )
				{
					int _StartIndex													= ( y * CountX + x ) * 6;
					Triangles[ _StartIndex + 0 ]									= _Index;
					Triangles[ _StartIndex + 1 ]									= _Index + ( CountX + 1 );
					Triangles[ _StartIndex + 2 ]									= _Index + 1;
					Triangles[ _StartIndex + 3 ]									= _Index + 1;
					Triangles[ _StartIndex + 4 ]									= _Index + ( CountX + 1 );
					Triangles[ _StartIndex + 5 ]									= _Index + ( CountX + 1 ) + 1;
				}
				else
				{
					// Only vertices on the last column or row can lie past the bounding edge. They
					// are pulled back onto the edge and their UV is blended toward the mirrored
					// value. Example: W = 32, bounding width 100, vertex at 128: t = 1 - 28/32 =
					// 0.125, u = lerp(1, 0, 0.125) = 0.875.
					if( Vertices[ _Index ].x > m_Bounding.xMax )
					{
						float				t										= Mathf.Clamp01( 1 - ( Vertices[ _Index ].x - m_Bounding.xMax ) / W );
						Vertices[ _Index ].x										= m_Bounding.xMax;
						m_sUVs[ _Index ].x											= Mathf.Lerp( Mathf.Abs( m_sUVs[ _Index ].x - 1 ), m_sUVs[ _Index ].x, t ); 
					}
					if( Vertices[ _Index ].y > m_Bounding.yMax )
					{
						float				t										= Mathf.Clamp01( 1 - ( Vertices[ _Index ].y - m_Bounding.yMax ) / H );
						Vertices[ _Index ].y										= m_Bounding.yMax;
						m_sUVs[ _Index ].y											= Mathf.Lerp( Mathf.Abs( m_sUVs[ _Index ].y - 1 ), m_sUVs[ _Index ].y, t ); 
					}
				}
			}

		Reflect( m_Style.GetReflectType( m_State ), Vertices );

		m_MeshFilter.sharedMesh.Clear();
		m_MeshFilter.sharedMesh.vertices		= Vertices;
		m_MeshFilter.sharedMesh.uv				= BuildUVs( m_sUVs, GetUV() );
		m_MeshFilter.sharedMesh.colors			= m_Colors;
		m_MeshFilter.sharedMesh.triangles		= Triangles;
		m_MeshFilter.sharedMesh.bounds			= new Bounds( m_Bounding.center, new Vector3( m_Bounding.width, m_Bounding.height, 0 ) );
		return Vertices.Length;
	}

	/// <summary>
	/// Maps each 0..1 coordinate into the atlas UV rect, for example u 0.5 in a rect with x 0.25
	/// and width 0.5 gives 0.5. Results go into the m_dUVs buffer, which is returned, so it must be
	/// at least as long as _Source; every builder allocates both arrays with the same length.
	/// </summary>
	protected Vector2[] BuildUVs( Vector2[] _Source, Rect _UVs )
	{
		for( int i = 0; i < _Source.Length; ++i )
			m_dUVs[ i ] = new Vector2( _Source[ i ].x * _UVs.width + _UVs.x, _Source[ i ].y * _UVs.height + _UVs.y );
		return m_dUVs;
	}

	/// <summary>
	/// Mirrors vertex positions about the bounding centre (x' = xMin + xMax - x) and leaves UVs as
	/// they are, so the image appears flipped; any other reflect type leaves the vertices
	/// unchanged.
	/// </summary>
	private void Reflect( UIReflectType _Reflect, Vector3[] _Vertices )
	{
		switch( _Reflect )
		{
		case UIReflectType.Horizontal:
			for( int i = 0; i < _Vertices.Length; ++i )
				_Vertices[ i ].x = m_Bounding.xMax - _Vertices[ i ].x + m_Bounding.xMin;
			break;
		case UIReflectType.Vertical:
			for( int i = 0; i < _Vertices.Length; ++i )
				_Vertices[ i ].y = m_Bounding.yMax - _Vertices[ i ].y + m_Bounding.yMin;
			break;
		}
	}

	/// <summary>
	/// The final node colour multiplied by the style's colour mask for the current state.
	/// </summary>
	private Color GetObjectColor()
	{
		if( m_Style != null )
		{
			return GetColorFinal() * m_Style.GetColorMask( m_State );
		}
		return GetColorFinal();
	}

	/// <summary>
	/// Chooses the Opaque shader only for an RGB24 sprite with alpha about 1, and Blend otherwise;
	/// UpdateColor switches between them when this changes.
	/// </summary>
	protected virtual UIMaterial LoadMaterial()
	{
		Color	_ObjectColor	= GetObjectColor();
		bool	_ObjectOpaque	= Sprite.Format == TextureFormat.RGB24 && Mathf.Approximately( _ObjectColor.a, 1 );
		return new UISimpleMaterial( _ObjectOpaque ? UIShaderType.Opaque : UIShaderType.Blend, Texture, GetAttributes() );
	}

	private		bool				m_SpriteEnabled					= false;
	private		bool				m_SpriteOnScreen				= false;
	protected	UIStyle				m_Style							= null;
	/// <summary>
	/// Area of the sprite in local coordinates, set by BuildMesh and read by the builders, Reflect
	/// and the mesh bounds.
	/// </summary>
	protected	Rect				m_Bounding						= new Rect( 0, 0, 0, 0 );
	private		UIAtlasRect			m_Sprite						= null;
	private		bool				m_IsFrame						= false;
	protected	UIMaterial			m_MaterialDescr					= null;
	protected	MeshFilter			m_MeshFilter					= null;
	private		MeshRenderer		m_MeshRenderer					= null;
	private		UIStyleStateType	m_State							= UIStyleStateType.Normal;
	/// <summary>
	/// Per-vertex colours kept so that UpdateColor can recolour without rebuilding.
	/// </summary>
	private		Color[]				m_Colors						= null;
	/// <summary>
	/// Sprite-relative 0..1 UVs for each vertex, kept for UpdateTexCoords.
	/// </summary>
	private		Vector2[]			m_sUVs							= null;
	/// <summary>
	/// Output buffer for the final atlas UVs, filled by BuildUVs.
	/// </summary>
	private		Vector2[]			m_dUVs							= null;
}
