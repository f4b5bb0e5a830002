/*
 * Draws many chip stacks by packing each stack's geometry into pieces of shared, batched mesh
 * buffers and steering every piece through a per-slot shader vector. ChipCreatorManager owns a
 * list of MeshBufferGroup objects, each wrapping one MeshBuffer with a fixed capacity. A ChipStack
 * asks the manager for a group with room, takes a piece from it, and writes its colours, height
 * and position into "_Attribs" plus the piece's slot number. Freed pieces stay in their group for
 * reuse, and SortGroups moves live pieces between groups so fewer buffers are needed. Init must
 * run before InitGroups or GetStack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ChipCreatorManager : MonoBehaviour
{
	/// <summary>
	/// Each combiner holds this many pieces: slot numbers wrap modulo 64, and a new combiner is
	/// requested every 64 pieces. GetGroupWhereNewMeshCanBeAdded also uses it as the capacity of
	/// groups it creates.
	/// </summary>
	private const         int MAX_SUBMESHES_NUM = 64;

	/// <summary>
	/// SubMeshes holds every piece ever created in the group, and UtilizedMeshes holds the subset
	/// that is currently free. A piece is in use while it is in SubMeshes but not in
	/// UtilizedMeshes.
	/// </summary>
	public class MeshBufferGroup
	{
		public MeshBufferGroup( int _MaxMeshesNum, Material _Material, Mesh _StackMesh, Vector3 _MeshPivot, MeshBuffer _Prefetched = null )
		{
			MaxMeshesNum  = _MaxMeshesNum;
			Material      = _Material;
			// A prefetched buffer is reused and initialised with the material; otherwise a new
			// buffer is instantiated.
			MeshBuffer    = (_Prefetched == null)? MeshBuffer.Instantiate( _Material ) : _Prefetched;
			if( _Prefetched != null ) _Prefetched.Init( _Material );
			SubMeshes     = new List<MeshCombiner.MeshPiece>();
			UtilizedMeshes= new List<MeshCombiner.MeshPiece>();
			StackMesh     = _StackMesh;
			m_MeshPivot   = _MeshPivot;
		}

		public int                            MaxMeshesNum  { get; private set; }
		public Material                       Material      { get; private set; }

		public MeshBuffer                     MeshBuffer    { get; private set; }
		public List<MeshCombiner.MeshPiece>   SubMeshes     { get; private set; }
		public List<MeshCombiner.MeshPiece>   UtilizedMeshes{ get; private set; }
		public Mesh                           StackMesh     { get; private set; }

		/// <summary>
		/// Capacity left counts free pieces as available. Example: MaxMeshesNum 64 with 10 created
		/// and 3 free gives 64 - 10 + 3 = 57.
		/// </summary>
		public int  HowManyMeshesCanBeAdded { get { return MaxMeshesNum - SubMeshes.Count + UtilizedMeshes.Count; } }
		public int  HowManyMeshesAreInUse   { get { return SubMeshes.Count - UtilizedMeshes.Count;                } }

		/// <summary>
		/// Compares in-use pieces rather than created ones, so a group whose pieces are all built
		/// can still accept stacks while some of them are free.
		/// </summary>
		public bool CanAddMoreMeshes                  { get { return HowManyMeshesAreInUse < MaxMeshesNum == true;                              } }
		/// <summary>
		/// True only when at least one piece exists and not every piece is free.
		/// </summary>
		public bool ThereAreAtLEastOneMeshHasBeingUsed{ get { return SubMeshes.Count > 0 && !(UtilizedMeshes.Count == SubMeshes.Count) == true; } }

		/// <summary>
		/// Drops references only; the MeshBuffer itself is not destroyed here.
		/// </summary>
		public void Release()
		{
			Material = null;

			MeshBuffer = null;
			
			for( int i = 0; i < SubMeshes.Count; i++ )
				SubMeshes[i] = null;
			SubMeshes.Clear();
			SubMeshes = null;

			for( int i = 0; i < UtilizedMeshes.Count; i++ )
				UtilizedMeshes[i] = null;
			UtilizedMeshes.Clear();
			UtilizedMeshes = null;

			StackMesh = null;
		}

		/// <summary>
		/// Free pieces are reused first, taken from the end of UtilizedMeshes. Otherwise a
		/// prefetched piece or a newly built one is appended. _Index receives the piece's slot,
		/// which ChipStack.SetAttribs appends to "_Attribs".
		/// </summary>
		public MeshCombiner.MeshPiece AddMesh( Vector3 _Pos, Vector3 _Tilt, ChipStack _Owner, ref int _Index )
		{
			if( UtilizedMeshes.Count > 0 )
			{
				MeshCombiner.MeshPiece lPiece = UtilizedMeshes[ UtilizedMeshes.Count - 1 ];
				UtilizedMeshes.Remove( lPiece );

				// The slot comes from the piece's position in SubMeshes. Example: position 70
				// gives 70 % 64 = 6.
				_Index       = SubMeshes.IndexOf( lPiece ) % MAX_SUBMESHES_NUM;
				lPiece.Owner = _Owner;

				return lPiece;
			}
			{
				// True at counts 0, 64, 128 and so on, so each combiner receives 64 consecutive
				// pieces, matching slots 0..63.
				bool lNewMeshCombinerIsNeeded = SubMeshes.Count % MAX_SUBMESHES_NUM == 0;

				MeshCombiner.MeshPiece lPiece = MeshBuffer.GetPrefetchedMesh();
				bool                   lMeshIsPrefetched = lPiece != null;
				if( !lMeshIsPrefetched )
					lPiece = MeshBuffer.AddMesh( RotateMesh( StackMesh, new Vector3( 0, UnityEngine.Random.Range( 0, 360 ) , 0 ) ), _Pos, lNewMeshCombinerIsNeeded, true );
				{
					SubMeshes.Add( lPiece );
					_Index = (SubMeshes.Count - 1) % MAX_SUBMESHES_NUM;

					if( !lMeshIsPrefetched )
					{
						// Only freshly built pieces get slot-tagged tangents and the tilt;
						// prefetched pieces skip both steps.
						lPiece.ModifyTangents( GenerateIndex( lPiece, _Index, m_MeshPivot ) );
						lPiece.Rotate( _Tilt );
					}
					lPiece.Owner = _Owner;
				}
				return lPiece;
			}
		}
		/// <summary>
		/// Frees a piece for reuse. A piece from another group, or one that is already free, only
		/// logs an error. Clearing Owner makes TryToPushGroupXIntoY skip the piece.
		/// </summary>
		public void UtilizeMesh( MeshCombiner.MeshPiece _Piece )
		{
			if( SubMeshes.Contains( _Piece ) == false )
			{
				Print.LogError( "Unavaible attempt to utilize mesh from the foreign group!" );
				return;
			}
			if( UtilizedMeshes.Contains( _Piece ) == true )
			{
				Print.LogError( "Trying to utilize mesh whick is already utilized!" );
				return;
			}
			_Piece.Owner = null;
			UtilizedMeshes.Add( _Piece );
		}

		/// <summary>
		/// Builds one tangent per vertex: x is the slot, y is 1 for vertices above the pivot height
		/// and 0 otherwise. Example: slot 5 with vertex y 0.2 and pivot y 0.1 gives (5, 1, 0, 0).
		/// </summary>
		private static Vector4[] GenerateIndex( MeshCombiner.MeshPiece _Piece, int _Index, Vector3 _MeshPivot )
		{
			Vector3[] lVertices = _Piece.WCSVertices;
			bool[]    lBoolList = new bool[ lVertices.Length ];
			for( int i = 0; i < lBoolList.Length; i++ )
				lBoolList[i] = lVertices[i].y > _MeshPivot.y;
				
			Vector4[] lTangents = new Vector4[ lVertices.Length ];
			for( int i = 0; i < lVertices.Length; i++ )
			{
				lTangents[ i ] = Vector4.zero;
				lTangents[ i ].x = _Index;
				lTangents[ i ].y = lBoolList[i]? 1 : 0;
			}
			return lTangents;
		}

		/// <summary>
		/// Returns a new Mesh with vertices and normals rotated by the Euler angles. Unity's array
		/// getters return copies, so _Source is left unchanged. Only positions, normals, UVs and
		/// triangles are carried over.
		/// </summary>
		public Mesh RotateMesh( Mesh _Source, Vector3 _Rotate )
		{
			Vector3[] lVertices = _Source.vertices;
			Vector3[] lNormals  = _Source.normals;
			Vector2[] lUVs      = _Source.uv;
			int[]     lTris     = _Source.triangles;

			for( int i = 0; i < lVertices.Length; i++ )
			{
				lVertices[i] = Quaternion.Euler( _Rotate ) * lVertices[i];
				lNormals[i]  = Quaternion.Euler( _Rotate ) * lNormals[i];
			}
			Mesh lRes = new Mesh();
			lRes.Clear();
			lRes.vertices = lVertices;
			lRes.normals  = lNormals;
			lRes.uv       = lUVs;
			lRes.triangles= lTris;
			return lRes;
		}

		/// <summary>
		/// Height reference that GenerateIndex uses to split vertices into upper and lower halves.
		/// </summary>
		private Vector3 m_MeshPivot;
	}

	/// <summary>
	/// One on-screen stack. Each StackMeshData is one piece drawing up to STACK_HEIGHT_MAX chips,
	/// so a 25-chip stack spans three pieces, possibly in different groups.
	/// </summary>
	public class ChipStack
	{
		/// <summary>
		/// X and Z come from the offset plus the manager's start position, while Y is always the
		/// start height.
		/// </summary>
		public UnityEngine.Vector3 Position{ get{ return new Vector3( (PositionOffset + m_ChipCreator.m_InitPos).x, m_ChipCreator.m_InitPos.y, (PositionOffset + m_ChipCreator.m_InitPos).z ); }}
		public Vector3 PositionOffset { get { return m_Position; } set { m_Position = value; } }
		public int     Height        { get { return m_Height;   } set { m_Height   = value; } }

		public int[]   Colors{ get; set; }

		/// <summary>
		/// The shared material is cached so Fade can restore it after changing the label's alpha.
		/// </summary>
		public GameObject Label{ get{ return m_Label; } set { m_Label = value; m_LabelMaterial = m_Label.GetComponent<Renderer>().sharedMaterial; } }

		private class StackMeshData
		{
			public MeshBufferGroup Group { get; set; }
			public MeshCombiner.MeshPiece Piece { get; set; }
			public int               Index { get; set; }
		}

		/// <summary>
		/// Called at the end of Utilize; afterwards m_ChipCreator and m_Meshes are null, so the
		/// stack cannot be used again.
		/// </summary>
		private void Release()
		{
			m_Label = null;

			if( m_TopElements != null )
				for( int i = 0; i < m_TopElements.Length; i++ )
					m_TopElements[i] = null;
			m_ActiveTopElement = null;

			m_TopMaterial = null;

			m_ChipCreator = null;

			for( int i = 0; i < m_Meshes.Count; i++ )
				m_Meshes[i] = null;
			m_Meshes.Clear();
			m_Meshes = null;

		}

		private List<StackMeshData> m_Meshes = new List<StackMeshData>();

		/// <summary>
		/// Takes a piece from the first group with room, records its group and slot, then tries to
		/// gather all of this stack's pieces into one group.
		/// </summary>
		private void AddStackMesh()
		{
			StackMeshData lData = new StackMeshData();

			MeshBufferGroup lGroup = m_ChipCreator.GetGroupWhereNewMeshCanBeAdded();
			int             lIndex = -1;

			m_Tilt = (Quaternion.Euler( m_Tilt ) * Quaternion.AngleAxis( UnityEngine.Random.Range( 0, 89 ), Vector3.zero ) ).eulerAngles;

			MeshCombiner.MeshPiece lPiece = lGroup.AddMesh( m_ChipCreator.m_InitPos, m_Tilt, this, ref lIndex );

			lData.Group = lGroup;
			lData.Index = lIndex;
			lData.Piece = lPiece;
			m_Meshes.Add( lData );
		
			TryToPushAllMeshesInOneGroup();
		}

		ChipCreatorManager m_ChipCreator;
		Vector3            m_Position;
		Vector3            m_Tilt;
		int                m_Height;
		GameObject         m_Label;
		GameObject[]       m_TopElements;
		GameObject         m_ActiveTopElement;
		Material           m_TopMaterial;
		Material           m_LabelMaterial;
		float              m_FadePhase = 1;

		/// <summary>
		/// AddStackMesh runs before Init so the stack owns a piece before Init resets height,
		/// offset and colours and hides the top elements; SetPos then writes the first attributes.
		/// </summary>
		public static ChipStack Instantiate( ChipCreatorManager _ChipCreator, Vector3 _Tilt, Material _TopMaterial, GameObject[] _TopElements )
		{
			ChipStack lRes = new ChipStack();
			lRes.m_ChipCreator= _ChipCreator;
			lRes.m_Tilt       = _Tilt;
			lRes.m_TopMaterial= _TopMaterial;
			lRes.m_TopElements= _TopElements;
			lRes.AddStackMesh();
			lRes.Init();
			lRes.SetPos( _ChipCreator.m_InitPos );
			return lRes;
		}

		private void Init()
		{
			m_Height      = 0;
			m_Position    = Vector3.zero;
			Colors        = new int[0];

			if( m_TopElements != null )
				foreach( GameObject lTopElement in m_TopElements )
				{		
					lTopElement.SetActive( false );
				}
		}

		public void SetLayer( int _Layer )
		{
			if( m_Label             != null ) ExtensionGameObject.SetLayer( m_Label, _Layer, true );
			if( m_ActiveTopElement  != null ) ExtensionGameObject.SetLayer( m_ActiveTopElement, _Layer, true );
			if( m_TopElements != null ) foreach( GameObject lTopElement in m_TopElements ) if( lTopElement != null ) ExtensionGameObject.SetLayer( lTopElement, _Layer, true );

			foreach( StackMeshData lMeshData in m_Meshes )
			{
				if( lMeshData == null ) continue;
				if( lMeshData.Piece == null ) continue;

				lMeshData.Piece.SetLayer( _Layer );
			}
		}

		/// <summary>
		/// SetHeight(0, null) hides every piece first: with no chips, each piece's share works out
		/// to zero or less. Pieces are then returned to their groups, and the top-element objects
		/// and their private meshes are destroyed before the references are dropped.
		/// </summary>
		public void Utilize()
		{
			SetHeight( 0, null );

			foreach( StackMeshData lMeshData in m_Meshes )
			{
				lMeshData.Group.UtilizeMesh( lMeshData.Piece );
			}
			m_Meshes.Clear();

			if( m_TopElements != null )
				foreach( GameObject lTopElement in m_TopElements )
				{
					if( lTopElement != null )
					{
						MeshFilter lFilter = lTopElement.GetComponent<MeshFilter>();
						if( lFilter != null && lFilter.sharedMesh != null )
							GameObject.DestroyImmediate( lFilter.sharedMesh );
						GameObject.DestroyImmediate( lTopElement );
					}
				}

			Release();
		}

		/// <summary>
		/// Re-sends the stored position, height and colours, for example after pieces changed
		/// groups.
		/// </summary>
		public void Update()
		{
			SetAttribs( PositionOffset.x + m_ChipCreator.m_InitPos.x, PositionOffset.z + m_ChipCreator.m_InitPos.z, Height, Colors );
		}

		public void SetPos( Vector3 _Pos )
		{
			SetAttribs( _Pos.x, _Pos.z, Height, Colors );
		}
		public void RemoveChips( int _Num )
		{
			List<int> lColors = new List<int>( Colors );
			// The removal starts at Length - _Num. Example: five colours with _Num 2
			// removes indices 3..4, the top two colours.
			lColors.RemoveRange( Mathf.Max( 0, Colors.Length - _Num ), Mathf.Min( Colors.Length, _Num ) );

			// The new height must equal the number of colours left, or SetAttribs logs an error.
			// Example: height 5 with _Num 2 leaves height 3 and 3 colours.
			SetHeight( Height - _Num, lColors.ToArray() );
		}
		public void SetHeight( int _Height, int[] _Colors )
		{
			SetAttribs( PositionOffset.x + m_ChipCreator.m_InitPos.x, PositionOffset.z + m_ChipCreator.m_InitPos.z, _Height, _Colors );
		}

		/// <summary>
		/// State is stored before validation, so a rejected call still changes Height,
		/// PositionOffset and Colors but leaves the pieces untouched.
		/// </summary>
		public void SetAttribs( float _X, float _Z, int _Height, params int[] _Colors )
		{
			Height           = _Height;
			PositionOffset   = new Vector3( _X, PositionOffset.y, _Z ) - m_ChipCreator.m_InitPos;
			Colors           = _Colors == null? new int[0]: _Colors;

			// An empty stack is parked at the manager object's position.
			if(_Height == 0 )
				PositionOffset = m_ChipCreator.transform.position - m_ChipCreator.m_InitPos;

			if( _Colors != null && _Height != _Colors.Length )
			{
				Print.LogError( string.Format( "StackHeight ({0}) != num of colors ({1})", _Height, _Colors.Length ) );
				return;
			}

			if( _Height != 0 && _Colors == null )
			{
				Print.LogError( "Null colors list for a stack height: " + _Height );
				return;
			}

			// Adds pieces until they can hold the height. Example: height 25 with one piece adds
			// two more. Each addition may regroup pieces through TryToPushAllMeshesInOneGroup.
			while( _Height > m_Meshes.Count  * STACK_HEIGHT_MAX )
			{ 
				AddStackMesh();
			}

			if( m_ActiveTopElement != null )
				m_ActiveTopElement.SetActive( false );

			// The last colour indexes into m_TopElements. The result is null when the height is
			// zero, there are no top elements, or that index is beyond the array.
			m_ActiveTopElement    = Height == 0 || m_TopElements == null || m_TopElements.Length <= _Colors[ _Colors.Length - 1 ]? null : m_TopElements[ _Colors[ _Colors.Length - 1 ] ];
			if( m_ActiveTopElement != null )
				m_ActiveTopElement.SetActive( true );

			int lMeshIndex    = 0;
			// When a top element is shown, it draws the last chip, so the pieces cover one chip
			// fewer.
			int lRestHeight   = m_ActiveTopElement == null? _Height : Height - 1;

			List<int> lReducedColors = new List<int>( Colors );
			List<StackMeshData> lStackMeshes = new List<StackMeshData>( m_Meshes );
			foreach( StackMeshData lMeshData in lStackMeshes )
			{
				// Each piece takes 10 chips and the last one takes the remainder; any later piece
				// is hidden. Example: 23 chips over four pieces gives 10, 10, 3, then 10 - 17 =
				// -7, so the fourth piece is hidden. Each piece receives its slice of colours
				// starting at lMeshIndex * 10.
				int lMeshHeight = ChipCreatorManager.STACK_HEIGHT_MAX;

				lRestHeight -= ChipCreatorManager.STACK_HEIGHT_MAX;
				if( lRestHeight < 0 )
				{
					lMeshHeight += lRestHeight;
				}

				if( lMeshHeight <= 0 )
				{
					HideStackMesh( lMeshData );
				}
				else
				SetAttribs( lMeshData.Piece, lMeshData.Index, _X - lMeshData.Piece.InitPos.x, _Z - lMeshData.Piece.InitPos.z, lMeshIndex, lMeshHeight, lReducedColors.GetRange( lMeshIndex * ChipCreatorManager.STACK_HEIGHT_MAX, lMeshHeight ).ToArray() );

				lMeshIndex ++;
			}

			if( m_ActiveTopElement != null )
			{
				m_ActiveTopElement.SetActive( true );
				// The top element sits at the level of chip Height - 1; the label goes 0.01 above
				// the full stack.
				m_ActiveTopElement.transform.position = new Vector3( _X, m_ChipCreator.m_InitPos.y + (m_ChipCreator.ChipSize * (Height - 1) ), _Z );
			}
			if( m_Label != null )
				m_Label.transform.position = new Vector3( _X, m_ChipCreator.m_InitPos.y + (m_ChipCreator.ChipSize * Height) + 0.01f, _Z );
		}

		/// <summary>
		/// Null or Unknown chips map to 0. When OpponentsColor is 5 the result is Type - 1;
		/// otherwise it is OpponentsColor + 5. ChipsToColors applies the same mapping without the
		/// null and Unknown checks.
		/// </summary>
		public int ChipToColor( Chip _Chip )
		{
			if( _Chip == null ) return 0;
			if( _Chip.Type == ChipType.Unknown ) return 0;

			if( _Chip.OpponentsColor == 5 )
				return (int)_Chip.Type -1;

			return (int)_Chip.OpponentsColor + 5;
		}

		public int[] ChipsToColors( List<Chip> _Chips )
		{
			return _Chips == null? new int[0] : ChipsToColors( _Chips.ToArray() );
		}
		public int[] ChipsToColors( params Chip[] _Chips )
		{
			List<int> lRes = new List<int>();
			if( _Chips == null ) return lRes.ToArray();

			foreach( Chip c in _Chips )
			{
				if( c.OpponentsColor == 5 )
					lRes.Add( (int)c.Type - 1 );
				else
					lRes.Add( (int)c.OpponentsColor + 5 );
			}
			return lRes.ToArray();
		}

		/// <summary>
		/// Counts this stack's pieces and keeps the groups already holding some of them that have
		/// room for the rest. It picks the one with the smallest MaxMeshesNum and moves every other
		/// group's pieces into it. Example: two pieces in A and one in B; A qualifies if it can
		/// take one more.
		/// </summary>
		public void TryToPushAllMeshesInOneGroup()
		{
			Dictionary<MeshBufferGroup, List<MeshCombiner.MeshPiece>> lGroups = GetGroups();

			int lMeshesToPushNum = 0;
			foreach( KeyValuePair<MeshBufferGroup, List<MeshCombiner.MeshPiece>> lGroup in lGroups )
			{
				lMeshesToPushNum += lGroup.Value.Count;
			}
			List<MeshBufferGroup> lGroupsWithCapacity = new List<MeshBufferGroup>();
			foreach( KeyValuePair<MeshBufferGroup, List<MeshCombiner.MeshPiece>> lGroup in lGroups )
			{
				MeshBufferGroup                   lX = lGroup.Key;
				List<MeshCombiner.MeshPiece> lMeshes = lGroup.Value;

				if( lX.HowManyMeshesCanBeAdded >= lMeshesToPushNum - lMeshes.Count )
					lGroupsWithCapacity.Add( lX );
			}

			// If no group can take the rest, the pieces stay split across groups.
			if( lGroupsWithCapacity.Count == 0 ) return;

			lGroupsWithCapacity.Sort( (_X, _Y) => _X.MaxMeshesNum > _Y.MaxMeshesNum == true? 1 : -1 );

			MeshBufferGroup lTargetGroup = lGroupsWithCapacity[0];
			foreach( KeyValuePair<MeshBufferGroup, List<MeshCombiner.MeshPiece>> lGroup in lGroups )
			{
				MeshBufferGroup lX = lGroup.Key;
				List<MeshCombiner.MeshPiece> lMeshes = lGroup.Value;

				if( lX == lTargetGroup ) continue;

				PushMeshesFromGroupXIntoY( lMeshes, lX, lTargetGroup );
			}
		}

		/// <summary>
		/// Each old piece gets a replacement from _Y and is freed in _X. The new entries are
		/// appended, so the piece order changes, and Update re-splits the colours over the new
		/// order.
		/// </summary>
		public void PushMeshesFromGroupXIntoY( List<MeshCombiner.MeshPiece> _Meshes, MeshBufferGroup _X, MeshBufferGroup _Y )
		{
			if( _X == _Y ) return;
			
			foreach( MeshCombiner.MeshPiece lMesh in _Meshes )
			{
				int lIndex = -1;
				MeshCombiner.MeshPiece lNewPiece = _Y.AddMesh( m_ChipCreator.m_InitPos, m_Tilt, this, ref lIndex );
				m_Meshes.Add( new StackMeshData(){ Group = _Y, Index = lIndex, Piece = lNewPiece } );

				_X.UtilizeMesh( lMesh );
			}
			List<StackMeshData> lStackMeshes = new List<StackMeshData>( m_Meshes );
			foreach( StackMeshData lStackMesh in lStackMeshes )
			{
				// Entries already in _Y are the new ones and are kept; only the superseded entries
				// are hidden and removed.
				if( lStackMesh.Group != _Y && _Meshes.Contains( lStackMesh.Piece ) == true )
				{
					HideStackMesh( lStackMesh );
					m_Meshes.Remove( lStackMesh );
				}
			}
			Update();
			Fade( m_FadePhase );
		}

		/// <summary>
		/// Renderer.material gives a per-object material instance that takes the alpha. At phase 1
		/// that instance is destroyed and the shared material restored. Each group buffer is faded
		/// as a whole, which also affects other stacks in the same group.
		/// </summary>
		public void Fade( float _Phase )
		{
			m_FadePhase = _Phase;
			if( m_ActiveTopElement != null )
			{
				Color lInitialColor = m_ActiveTopElement.GetComponent<Renderer>().material.color;
				m_ActiveTopElement.GetComponent<Renderer>().material.color =  new Color( lInitialColor.r, lInitialColor.g, lInitialColor.b, Mathf.Clamp01( _Phase ) );
				if( _Phase == 1.0f )
				{
					Material lCopy = m_ActiveTopElement.GetComponent<Renderer>().material;
					m_ActiveTopElement.GetComponent<Renderer>().material = m_TopMaterial;
					UnityEngine.Object.Destroy( lCopy );
				}
			}
			if( m_Label != null )
			{
				Color lInitialColor = m_Label.GetComponent<Renderer>().material.color;
				m_Label.GetComponent<Renderer>().material.color =  new Color( lInitialColor.r, lInitialColor.g, lInitialColor.b, Mathf.Clamp01( _Phase ) );
				if( _Phase == 1.0f )
				{
					Material lCopy = m_Label.GetComponent<Renderer>().material;
					m_Label.GetComponent<Renderer>().material = m_LabelMaterial;
					UnityEngine.Object.Destroy( lCopy );
				}
			}
			foreach( StackMeshData lStackMesh in m_Meshes )
			{
				lStackMesh.Group.MeshBuffer.Fade( _Phase );
			}
		}

		/// <summary>
		/// Maps each group to the pieces this stack holds in it.
		/// </summary>
		private Dictionary<MeshBufferGroup, List<MeshCombiner.MeshPiece>> GetGroups()
		{
			Dictionary<MeshBufferGroup, List<MeshCombiner.MeshPiece>> lRes = new Dictionary<MeshBufferGroup, List<MeshCombiner.MeshPiece>>();
			foreach( StackMeshData lStackMesh in m_Meshes )
			{
				if( !lRes.ContainsKey( lStackMesh.Group ) ) lRes[ lStackMesh.Group ] = new List<MeshCombiner.MeshPiece>();
				lRes[ lStackMesh.Group ].Add( lStackMesh.Piece );
			}
			return lRes;
		}

		private static Vector4[] GenerateIndex( MeshCombiner.MeshPiece _Piece, int _Index, Vector3 _MeshPivot )
		{
			Vector3[] lVertices = _Piece.WCSVertices;
			bool[]    lBoolList = new bool[ lVertices.Length ];
			for( int i = 0; i < lBoolList.Length; i++ )
				lBoolList[i] = lVertices[i].y > _MeshPivot.y;
				
			Vector4[] lTangents = new Vector4[ lVertices.Length ];
			for( int i = 0; i < lVertices.Length; i++ )
			{
				lTangents[ i ] = Vector4.zero;
				lTangents[ i ].x = _Index;
				lTangents[ i ].y = lBoolList[i]? 1 : 0;
			}
			return lTangents;
		}

		/// <summary>
		/// Moves the piece to the parked position and writes zero height with no colours.
		/// </summary>
		private void HideStackMesh( StackMeshData _Data )
		{
			_Data.Piece.Position = m_ChipCreator.transform.position - m_ChipCreator.m_InitPos;
			SetAttribs( _Data.Piece, _Data.Index, _Data.Piece.Position.x, _Data.Piece.Position.z, 0,0, new int[0] );
		}

		/// <summary>
		/// Packs 12 values into two floats as decimal positions: entries 0..9 are colours, entry 10
		/// is the piece's index within the stack, and entry 11 is height - 1. x holds entries 0..5
		/// and y holds entries 6..11. Example: colours [3,1], offset 0, height 2 give x = 3 + 1*10
		/// = 13 and y = 1*10^5 = 100000. A hidden piece has height 0, which gives y = -100000.
		/// </summary>
		private static void SetAttribs( MeshCombiner.MeshPiece _Piece, int _PieceIndex, float _X, float _Z, int _Offset, int _Height, int[] _Colors )
		{
			float[] lAttribs  = new float[ 12 ];
			
			for( int j = 0; j < Mathf.Min( _Colors.Length, STACK_HEIGHT_MAX ); j++ )
			{
				lAttribs[ j ] = _Colors[ j ];
			}
			
			lAttribs[ STACK_HEIGHT_MAX ] = _Offset;									
			lAttribs[ 11 ] = _Height - 1;
			
			float x = 0;
			float y = 0;
			for( int i = 0; i < 6; i++ ) x += lAttribs[ i   ] * Mathf.Pow(10, i);
			for( int i = 6; i < 12;i++ ) y += lAttribs[ i   ] * Mathf.Pow(10, i-6);

			_Piece.Material.SetVector( "_Attribs" + _PieceIndex, new Vector4( x, y, _X, _Z ) );
		}
	}

	private Material  m_Material;
	private Material  m_TopElementMaterial;
	private Mesh      m_ChipPrefab;
	private Mesh[]    m_TopElements;
	private Vector3   m_MeshPivot;
	private Vector3   m_InitPos;
	private Vector3   m_Tilt;
	private float     m_ChipSize;

	public float  ChipSize{ get{ return m_ChipSize; } }
	private List<MeshBufferGroup> m_Groups = new List<MeshBufferGroup>();
	/// <summary>
	/// Filled in Awake from child objects and consumed one per group by InitGroups.
	/// </summary>
	private Queue<MeshBuffer> m_PrefetchedBuffers = new Queue<MeshBuffer>();

	void Awake()
	{
		foreach( Transform trnsfrm in transform )
			m_PrefetchedBuffers.Enqueue( trnsfrm.GetComponent<MeshBuffer>() );
	}
	/// <summary>
	/// Releases every group and clears the references.
	/// </summary>
	void OnDestroy()
	{
		foreach( MeshBufferGroup lGroup in m_Groups )
			lGroup.Release();
		for( int i = 0; i < m_Groups.Count; i++ )
			m_Groups[i] = null;
		m_Groups.Clear();
		m_Groups = null;
		
		m_PrefetchedBuffers.Clear();
		m_PrefetchedBuffers = null;
		
		m_Material  = null;
		m_TopElementMaterial = null;
		
		m_ChipPrefab= null;
		
		if( m_TopElements != null )
			for( int i = 0; i < m_TopElements.Length; i++ )
				m_TopElements[i] = null;
		m_TopElements = null;
	}

	public static ChipCreatorManager Instantiate( Material _Material, Mesh _ChipPrefab, Vector3 _InitPos, Vector3 _Tilt, float _ChipSize, Material _TopElementMaterial, Mesh[] _TopElements )
	{
		GameObject lGameObject = new GameObject( "ChipCreator" );
		ChipCreatorManager lManager = lGameObject.AddComponent<ChipCreatorManager>();
		lManager.Init( _Material, _ChipPrefab, _InitPos, _Tilt, _ChipSize, _TopElementMaterial, _TopElements );

		return lManager;
	}

	/// <summary>
	/// Sets _ChipSize on the material. The pivot is the average of the prefab's vertex positions;
	/// example: vertices at y 0 and 0.2 give pivot y 0.1.
	/// </summary>
	public void Init( Material _Material, Mesh _ChipPrefab, Vector3 _InitPos, Vector3 _Tilt, float _ChipSize, Material _TopElementMaterial, Mesh[] _TopElements )
	{
		m_Material  = _Material;
		m_ChipPrefab= _ChipPrefab;
		m_TopElementMaterial = _TopElementMaterial;
		m_TopElements = _TopElements;

		m_InitPos   = _InitPos;
		m_Tilt      = _Tilt;
		m_ChipSize  = _ChipSize;
		_Material.SetFloat( "_ChipSize", _ChipSize );

		m_MeshPivot = Vector3.zero;
		for( int i = 0; i < m_ChipPrefab.vertices.Length; i++ )
			m_MeshPivot += m_ChipPrefab.vertices[i];
		m_MeshPivot.x /= m_ChipPrefab.vertices.Length;
		m_MeshPivot.y /= m_ChipPrefab.vertices.Length;
		m_MeshPivot.z /= m_ChipPrefab.vertices.Length;
	}

	/// <summary>
	/// Creates the chip stacks and adds them into ChipCreator Manager
	/// </summary>
	public void InitGroups( params int[] _StacksNum )
	{
		// For each count, a group is created and its buffer parented here; that many stacks are
		// then built, each taking a distinct piece from the first group with room. Utilizing all
		// of them afterwards leaves the pieces built but free for later reuse.
		List<ChipStack> lNewChipStacks = new List<ChipStack>();
		for( int i = 0; i < _StacksNum.Length; i ++ )
		{
			MeshBufferGroup lNewBufferGroup = new MeshBufferGroup( _StacksNum[i], m_Material, m_ChipPrefab, m_InitPos, (m_PrefetchedBuffers.Count > 0? m_PrefetchedBuffers.Dequeue() : null) );
			lNewBufferGroup.MeshBuffer.transform.position = transform.position;
			lNewBufferGroup.MeshBuffer.transform.parent = transform;

			m_Groups.Add( lNewBufferGroup );

			for( int j = 0; j < _StacksNum[i]; j ++ )
			{
				ChipStack lNewStack = AddStack( m_InitPos );
				lNewChipStacks.Add( lNewStack );
			}
		}
		foreach( ChipStack lStack in lNewChipStacks )
			UtilizeStack( lStack );
	}
	/// <summary>
	/// Frees the stack's pieces, then consolidates the groups.
	/// </summary>
	public void UtilizeStack( ChipStack _Stack )
	{
		_Stack.Utilize();
		SortGroups();
	}

	/// <summary>
	/// Creates a stack at _Pos, then consolidates the groups.
	/// </summary>
	public ChipStack GetStack( Vector3 _Pos )
	{
		ChipStack lRes = AddStack( _Pos ); 
		SortGroups();
		return lRes;
	}

	/// <summary>
	/// Chips per piece; it is also the index of the offset entry in the packed attributes.
	/// </summary>
	public const int STACK_HEIGHT_MAX = 10;

	/// <summary>
	/// Sorts all the meshes between groups so there are the smallest amount of the groups with a number of chips inside.
	/// </summary>
	public void SortGroups( bool _Entry = true )
	{
		// Groups holding live pieces are sorted by ascending capacity. On the entry call with more
		// than one such group, the smallest empty group larger than the biggest live group is
		// remembered as a fallback target.
		List<MeshBufferGroup> lNotEmptyGroups;
		List<MeshBufferGroup> lEmptyGroups;
		SeparateGroupsByActiveRefs( out lNotEmptyGroups, out lEmptyGroups );

		lNotEmptyGroups.Sort( (_X, _Y) => _X.MaxMeshesNum > _Y.MaxMeshesNum == true? 1 : -1 );

		MeshBufferGroup lLastFreeGroup      = null;
		int             lLastGroupMaxMeshNum= lNotEmptyGroups.Count == 0? -1 : lNotEmptyGroups[ lNotEmptyGroups.Count - 1 ].MaxMeshesNum;
		if( _Entry && lLastGroupMaxMeshNum > 0 && lNotEmptyGroups.Count > 1 )
		foreach( MeshBufferGroup lEmptyGroup in lEmptyGroups )
		{
			if( lEmptyGroup.MaxMeshesNum > lLastGroupMaxMeshNum )
			{
				if( lLastFreeGroup == null || lEmptyGroup.MaxMeshesNum < lLastFreeGroup.MaxMeshesNum )
					lLastFreeGroup = lEmptyGroup;
			}
		}

		bool lSuccessPush = false;
		// The break leaves only the inner loop, so each i can push at most once per pass. Index 0
		// is never i but still appears as j.
		for( int i = lNotEmptyGroups.Count -1; i > 0; i-- )
			for( int j = 0; j < lNotEmptyGroups.Count; j ++ )
			{
				if( i == j ) continue;
		
				if( TryToPushGroupXIntoY( lNotEmptyGroups[ i ], lNotEmptyGroups[ j ] ) )
				{
					lSuccessPush = true;
					break;
				}
				if( TryToPushGroupXIntoY( lNotEmptyGroups[ j ], lNotEmptyGroups[ i ] ) )
				{
					lSuccessPush = true;
					break;
				}
			}

		// Recursive passes use _Entry false, so they skip the fallback and the enabling step; they
		// stop once no push succeeds. With no push, every live group is moved into the fallback
		// group, which may be empty because _Additional is true.
		if( lSuccessPush ) SortGroups( false );
		else
		{
			if( _Entry && lLastFreeGroup != null )
				foreach( MeshBufferGroup lNotEmptyGroup in lNotEmptyGroups )
					TryToPushGroupXIntoY( lNotEmptyGroup, lLastFreeGroup, true );
		}

		if( _Entry )
		{
			SeparateGroupsByActiveRefs( out lNotEmptyGroups, out lEmptyGroups );
			foreach( MeshBufferGroup lEmptyGroup in lEmptyGroups )
				lEmptyGroup.MeshBuffer.Enabled = false;
			foreach( MeshBufferGroup lNotEmptyGroup in lNotEmptyGroups )
				lNotEmptyGroup.MeshBuffer.Enabled = true;
		}
	}

	/// <summary>
	/// Creates array of top elements. ( Queens, kings )
	/// </summary>
	/// <returns>Top elements.</returns>
	private GameObject[] CrtTopElementsSet()
	{
		// Each mesh is copied into a new Mesh so every stack owns its top-element meshes, which
		// Utilize destroys. The objects are parented here and turned -90 degrees about X.
		if( m_TopElements == null || m_TopElements.Length == 0 ) return null;

		List<GameObject> lRes = new List<GameObject>();
		foreach( Mesh lMesh in m_TopElements )
		{
			Mesh lTempMesh   = new Mesh();
			lTempMesh.Clear();
			lTempMesh.vertices = lMesh.vertices;
			lTempMesh.normals  = lMesh.normals;
			lTempMesh.uv       = lMesh.uv;
			lTempMesh.triangles= lMesh.triangles;

			GameObject lChip     = new GameObject( "TopChip" );
			lChip.transform.parent = transform;

			lChip.AddComponent<MeshRenderer>();
			lChip.AddComponent<MeshFilter>().mesh = lTempMesh;
			lChip.GetComponent<Renderer>().sharedMaterial = m_TopElementMaterial;
			lChip.transform.Rotate( new Vector3( -90, 0, 0 ) );

			lRes.Add( lChip );
		}

		return lRes.ToArray();
	}

	/// <summary>
	/// Creates new ChipStack and adds it into ChipCreator Manager
	/// </summary>
	/// <returns>Reference to the created Chip Stack.</returns>
	private ChipStack AddStack( Vector3 _Pos )
	{
		ChipStack lRes = ChipStack.Instantiate( this, m_Tilt, m_TopElementMaterial, CrtTopElementsSet() );
		lRes.SetPos( _Pos );

		return lRes;
	}

	/// <summary>
	/// Returns mesh group where new mesh can be added
	/// </summary>
	/// <returns>The group where new mesh can be added.</returns>
	private MeshBufferGroup GetGroupWhereNewMeshCanBeAdded()
	{
		// Returns the first group whose in-use count is below capacity and enables its buffer. If
		// none has room, InitGroups(64) builds and prewarms a new group, which is then returned.
		foreach( MeshBufferGroup lGroup in m_Groups )
		{
			if( lGroup.CanAddMoreMeshes )
			{
				lGroup.MeshBuffer.Enabled = true;
				return lGroup;
			}
		}
		InitGroups( MAX_SUBMESHES_NUM );

		return m_Groups[ m_Groups.Count -1 ];
	}

	/// <summary>
	/// X must have live pieces, and so must Y unless _Additional is set. Y's free capacity must
	/// cover X's in-use count. Each owned piece is moved through its stack, and the two buffers
	/// then swap fade phases, e.g. 0.3 and 1 become 1 and 0.3.
	/// </summary>
	private bool TryToPushGroupXIntoY( MeshBufferGroup _X, MeshBufferGroup _Y, bool _Additional = false )
	{
		if( !_Additional && !_Y.ThereAreAtLEastOneMeshHasBeingUsed || !_X.ThereAreAtLEastOneMeshHasBeingUsed )
			return false;

		if( _Y.HowManyMeshesCanBeAdded < _X.HowManyMeshesAreInUse )
			return false;

		foreach( MeshCombiner.MeshPiece lMesh in _X.SubMeshes )
		{
			ChipStack lStack = lMesh.Owner as ChipStack;
			if( lStack != null )
				lStack.PushMeshesFromGroupXIntoY( new List<MeshCombiner.MeshPiece>( new MeshCombiner.MeshPiece[]{ lMesh } ), _X, _Y );
		}
		float lX = _X.MeshBuffer.FadePhase;
		_X.MeshBuffer.Fade( _Y.MeshBuffer.FadePhase );
		_Y.MeshBuffer.Fade( lX );

		return true;
	}

	/// <summary>
	/// Splits the groups by whether at least one piece is in use.
	/// </summary>
	private void SeparateGroupsByActiveRefs( out List<MeshBufferGroup> _HaveRefs, out List<MeshBufferGroup> _NoRefs )
	{
		_HaveRefs     = new List<MeshBufferGroup>();
		_NoRefs       = new List<MeshBufferGroup>();
		foreach( MeshBufferGroup lGroup in m_Groups )
		{
			if( lGroup.ThereAreAtLEastOneMeshHasBeingUsed == false )
				_NoRefs.Add( lGroup );
			else
				_HaveRefs.Add( lGroup );
		}
	}
}
