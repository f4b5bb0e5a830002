/*
 * Keeps a pool of reusable chip GameObjects and hands them out with the right mesh, cost label and
 * orientation. Init stores the chip info provider, then builds five own and five opponent mesh
 * variants per chip size by shifting the texture coordinates of the serialized meshes. It then
 * fills the pool and builds the stack mesh, after which Update keeps the pool from running dry.
 * CreateChip and CreateBJChip take chips out of the shared queue and UtilizeChip puts them back,
 * so both sides must leave a chip in a state the other expects. The blackjack subclass also builds
 * chip stacks for a money amount and sets up a dealer tray stack manager on demand.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Common/ChipStore")]
public abstract class ChipStoreBase : MonoBehaviour 
{
	private class StaticChipDesc
	{
		public ChipType _Type {get; set;}
		public int _Color {get; set;}
		public bool _Small {get; set;}
	};
	
	#region Private members.
	/// <summary>
	/// Update refills the pool by 100 whenever it holds fewer chips than this.
	/// </summary>
	private const int ONE_SHOT_EMIT_NUM	= 50;
	/// <summary>
	/// Default batch size for PrefetchChips, and the pool size above which PrefetchChips adds
	/// nothing.
	/// </summary>
	protected const int DYNAMIC_CHIPS_NUM	= 200;
	private enum ChipStackGroup
	{
		CELLS	= 0,
		TRAY,
		PAYOUTS
	}
	
	/// <summary>
	/// Filled by InitChipMeshes with five meshes each: own arrays are indexed by chip type minus
	/// one, opponent arrays by the owning player's chip color.
	/// </summary>
	private Mesh[] m_OpponentChips;
	private Mesh[] m_OwnChips;
	private Mesh[] m_OpponentChipsSmall;
	protected Mesh[] m_OwnChipsSmall;
	[SerializeField]
	protected Mesh m_ChipMesh;
	[SerializeField]
	protected Mesh m_ChipSmallMesh;
	[SerializeField]
	protected GameObject m_ChipShadow;
	[SerializeField]
	protected GameObject m_ChipLabel;
	[SerializeField]
	protected Material m_ChipMaterial;
	[SerializeField]
	protected Material m_FakeChipMaterial;

	/// <summary>
	/// Set at the end of Init so Update does not refill the pool before the provider and meshes
	/// exist.
	/// </summary>
	private bool m_Inited;

	/// <summary>
	/// Label character size read from the label prefab in Init; CreateChip restores it on every
	/// chip it hands out.
	/// </summary>
	private float m_DefaultLabelSize;
	#endregion

	#region Public properties.

	#endregion

	#region Protected members.
 	/// <summary>
 	/// Pool of inactive chips; chips leave through CreateChip or CreateBJChip and come back through
 	/// UtilizeChip.
 	/// </summary>
 	protected Queue<Chip> m_ChipStore 						= new Queue<Chip>();
	#endregion

	#region Private properties.
	[SerializeField]
	private Mesh m_StackPrefab;
	protected Mesh m_StackMesh;
	[SerializeField]
	protected Material m_StackMaterial;
	[SerializeField]
	protected Mesh m_TrayStackPrefab;
	protected Mesh m_TrayStackMesh;
	[SerializeField]
	protected Material m_TrayStackMaterial;


	[SerializeField]
	private Shader m_LabelShader;

	#endregion

	#region Private methods.

	#endregion

	#region Protected methods.
	
	#endregion

	#region Public methods.
	public GameObject ChipShadow
	{
		get { return m_ChipShadow; }
	}
	
	public GameObject ChipLabel
	{
		get { return m_ChipLabel; }
	}
	
	/// <summary>
	/// Drops references to serialized assets, the pool and the generated mesh arrays; after this
	/// the component cannot create chips again.
	/// </summary>
	protected virtual void DoDestroy(){
		m_ChipShadow 		= null;
		m_StackMaterial 	= null;
		m_TrayStackMaterial = null;
		m_ChipMaterial		= null;
		
		while (m_ChipStore.Count > 0) m_ChipStore.Dequeue();
		m_ChipStore.Clear();
		m_ChipStore = null;
		
		m_ChipMesh			= null;
		m_ChipSmallMesh		= null;
		m_ChipShadow		= null;
		m_ChipLabel			= null;
		m_StackPrefab		= null;
		m_TrayStackPrefab	= null;
		
		if (m_OpponentChips != null)
		{
			for (int i = 0; i < m_OpponentChips.Length; i++)
			{
				m_OpponentChips[i] = null;
			}
		}
		
		if (m_OwnChips != null)
		{
			for (int i = 0; i < m_OwnChips.Length; i++)
			{
				m_OwnChips[i] = null;
			}
		}
		
		if (m_OpponentChipsSmall != null)
		{
			for (int i = 0; i < m_OpponentChipsSmall.Length; i++)
			{
				m_OpponentChipsSmall[i] = null;
			}
		}
		
		if (m_OwnChipsSmall != null)
		{
			for (int i = 0; i < m_OwnChipsSmall.Length; i++)
			{
				m_OwnChipsSmall[i] = null;
			}
		}
	}
	
	void OnDestroy(){
		DoDestroy();
	}
	
	private ChipType m_PrevChipType = ChipType.Red;
	
	/// <summary>
	/// Rotates a counter through the values 0 to 5, one step per frame, and skips the frame where
	/// it is 0, so the pool is checked on five of every six frames and topped up by 100 when below
	/// 50.
	/// </summary>
	void Update()
	{
		if (!m_Inited) return;
		
		ChipType _ChipType = (ChipType)(((int)m_PrevChipType + 1) % 6);
		m_PrevChipType = _ChipType;
		
		if ((int)_ChipType != 0 && m_ChipStore.Count < ONE_SHOT_EMIT_NUM)
			PrefetchChips(100);
	}	
	
	public virtual float ChipWidth()
	{
		return 0.04f;
	}
	
	/// <summary>
	/// The provider must be stored before PrefetchChips, because each prefetched chip's label asks
	/// it for the longest nominal text length.
	/// </summary>
	public virtual void Init(IChipInfoProvider _ChipInfoProvider)
	{
		m_ChipInfoProvier = _ChipInfoProvider;
		
		m_DefaultLabelSize = m_ChipLabel.GetComponent<TextMesh>().characterSize;
		
		InitChipMeshes();
		PrefetchChips(1000);
		InitStacks();
		
		m_Inited = true;
	}
 	
	public void SetFakeMaterial(Chip _Chip)
	{
		_Chip.GetComponent<Renderer>().material = m_FakeChipMaterial;
	}
	
	/// <summary>
	/// Precondition: for the local player (or a null player) the chip type must be 1 to 5 to index
	/// the own mesh arrays; for other players ChipColor must be 0 to 4.
	/// </summary>
	public Chip CreateChip(PlayerRoulette _Player, ChipType _ChipType, bool _Small = false)
	{
		// Refilling below 20 keeps the Dequeue below from running on an empty queue.
		if (m_ChipStore.Count < 20)
			PrefetchChips(100); //if there is running out of the available chips then namely do prefetch 100 chips here
		
		Chip _Chip = m_ChipStore.Dequeue();
		
		_Chip.Owner	= _Player;
		_Chip.Type	= _ChipType;
		
		if (!_Small)
		{
			// Chips of other players get the opponent mesh for that player's color; the local
			// player's chips, and chips with no owner, get the own mesh for their type.
			if (_Chip != null && _Player != null && _Player.Info.ID != Account.instance.ID)
				_Chip.GetComponent<MeshFilter>().mesh = m_OpponentChips[_Player.ChipColor];
		    else
				_Chip.GetComponent<MeshFilter>().mesh = m_OwnChips[(int)_ChipType - 1];
		}
		else
		{
			if (_Chip != null && _Player != null && _Player.Info.ID != Account.instance.ID)
				_Chip.GetComponent<MeshFilter>().mesh = m_OpponentChipsSmall[_Player.ChipColor];
		     else
				_Chip.GetComponent<MeshFilter>().mesh = m_OwnChipsSmall[(int)_ChipType - 1];
		}
		
		_Chip.transform.localScale = Vector3.one;
		
		Quaternion _Rotation = Quaternion.identity;
		
		// The label is a child of the chip, so its world rotation is saved before the chip is
		// turned and restored afterwards; otherwise the random spin from DefaultChipAngle would
		// turn the label too.
		if (_Chip.Label != null)
		{
			_Rotation 				= _Chip.Label.transform.rotation;
		}
		
		_Chip.transform.rotation		= Quaternion.identity;
		_Chip.transform.Rotate(DefaultChipAngle());
		
		if (_Chip != null && _Player != null)
			_Chip.OpponentsColor	= _Player.ChipColor;
		
		_Chip.OriginCost = _Chip.Cost	= m_ChipInfoProvier.GetChipCostByType(_ChipType);
		
		if (_Chip.Label != null)
		{
			_Chip.SetLabelRotation(_Rotation);
			UpdateLabelColor(_Chip.Label.GetComponent<TextMesh>(), GetChipLabelColor(_Chip), Utility.CashToCompactString(m_ChipInfoProvier.GetChipCostByType(_Chip.Type)));
			// Overrides the size computed in CreateChipLabel with the prefab size read in Init.
			_Chip.Label.GetComponent<TextMesh>().characterSize = m_DefaultLabelSize;
		}

		_Chip.ChipStore		= this;
		_Chip.Small			= _Small;
		_Chip.InStore 		= false;
		_Chip.Enable(true);
		_Chip.LabelDisabled	= false;
		_Chip.Invisible		= false;
		
		return _Chip;
	}
	
	/// <summary>
	/// Builds a new chip with mesh components, the shared chip material and a label, parented to
	/// the store and left disabled and invisible as an in-store chip.
	/// </summary>
	public Chip PrefetchChip()
	{
		GameObject _ChipGO = new GameObject("Chip");
		_ChipGO.AddComponent<MeshFilter>();
		_ChipGO.AddComponent<MeshRenderer>();
		_ChipGO.GetComponent<Renderer>().sharedMaterial = m_ChipMaterial;
		_ChipGO.AddComponent<Chip>();
		_ChipGO.SetActive(true);
		
		if (_ChipGO != null)
		{
			// These are shared materials, so the render queue 3002 applies to every renderer using
			// the chip material; labels use 3003 so they draw after the chips.
			Material[] _Materials = _ChipGO.GetComponent<MeshRenderer>().sharedMaterials;
			foreach (Material _Material in _Materials)
			{
				_Material.renderQueue = 3002;
			}
		}
		
		_ChipGO.transform.position	= transform.position;
		_ChipGO.transform.parent		= transform;

		_ChipGO.transform.rotation	= Quaternion.identity;
		_ChipGO.transform.Rotate(DefaultChipAngle());

		Chip _Chip = _ChipGO.GetComponent<Chip>();

		// The label sits just above the chip's top face: ChipWidth plus 0.001 up from the chip
		// position, e.g. 0.041 for the base width of 0.04.
		_Chip.Label = CreateChipLabel(0, _Chip.transform, _Chip.transform.position + (ChipWidth() + 0.001f) * Vector3.up, 
		                              GetChipLabelColor(_Chip));

		_Chip.InStore		= true;
		_Chip.Invisible		= true;
		_Chip.LabelDisabled	= true;
		_Chip.Enable(false);
		
		return _Chip;
	}
	
	/// <summary>
	/// Clones the label prefab, sizes its text from the longest nominal text length, writes the
	/// nominal in the given color and shrinks it to a tenth before parenting it.
	/// </summary>
	public GameObject CreateChipLabel(double _Nominal, Transform _Parent, Vector3 _Pos, string _Color)
	{
		GameObject _ChipLabel = (GameObject)Object.Instantiate(ChipLabel);
		// Assigning the shader on the shared material changes it for every label that shares that
		// material.
		_ChipLabel.GetComponent<Renderer>().sharedMaterial.shader = m_LabelShader;

		TextMesh _TextMesh = _ChipLabel.GetComponent<TextMesh>();

		int _MaxLen = m_ChipInfoProvier.GetMaxChipNominalTextLength();
		_TextMesh.characterSize = GetCharacterSize(_MaxLen, _TextMesh.characterSize);

		_ChipLabel.transform.position = _Pos;
		
		_ChipLabel.GetComponent<TextMesh>().text = Utility.CashToCompactString(_Nominal);
		UpdateLabelColor(_ChipLabel.GetComponent<TextMesh>(), _Color, Utility.CashToCompactString(_Nominal));
		
		_ChipLabel.GetComponent<Renderer>().sharedMaterial.renderQueue = 3003;
		
		_ChipLabel.transform.localScale	= new Vector3(0.1f, 0.1f, 0.1f);
		_ChipLabel.transform.parent	= _Parent;
		
		return _ChipLabel;
	}
	
	public string GetChipLabelColor(Chip chip)
	{
		// Chips owned by the local account get white text; chips of other players or with no owner
		// get black.
		if (chip != null && chip.Owner != null && chip.Owner.Info.ID == Account.instance.ID)
			return "white";

		return "black";
	}
	
	/// <summary>
	/// Returns a chip to the pool: restores its original cost, clears fake cost, cell and owner,
	/// resets the material and places it back under the store, hidden and disabled.
	/// </summary>
	public void UtilizeChip(Chip _Chip)
	{
		m_ChipStore.Enqueue(_Chip);
		
		_Chip.EnableShadow(false);
		_Chip.Cost = _Chip.OriginCost;
		_Chip.FakeCost = 0;
		
		_Chip.GetComponent<Renderer>().enabled			= true;
		_Chip.GetComponent<Renderer>().material			= m_ChipMaterial;
		
		_Chip.transform.position	= transform.position;
		_Chip.transform.rotation	= Quaternion.identity;
		_Chip.transform.Rotate(DefaultChipAngle());
		
		_Chip.Cell     = null;
		_Chip.Owner    = null;
		_Chip.InStore  = true;
		
		if (_Chip.transform.parent != transform)
			_Chip.transform.parent	= transform;

		_Chip.Enable(false);
		_Chip.Invisible	= true;
		_Chip.LabelDisabled = true;
	}

	/// <summary>
	/// Text for a stack: if any chips belong to the local account, the sum of their costs;
	/// otherwise the cost of the top chip alone. An empty list or one with only nulls gives "0".
	/// </summary>
	public string GetTextForStackLabel(List<Chip> _Chips)
	{
		if (_Chips == null)
			return "0";

		Chip _BaseChip = GetTopChip(_Chips);

		if (_BaseChip != null)
		{
			double _Amount = 0;

			List<Chip> _MyChips = _Chips.FindAll((_Chip) =>
			                                     {
				return _Chip.Owner != null && _Chip.Owner.Info != null && _Chip.Owner.Info.ID == Account.instance.ID;
			});

			if (_MyChips.Count > 0)
			{
				foreach (Chip _Chip in _MyChips)
				{
					if (_Chip != null)
						_Amount += _Chip.Cost;
				}
			}
			else
				_Amount = _BaseChip.Cost;

			return string.Format("<color={0}>{1}</color>", GetChipLabelColor(_BaseChip), Utility.CashToCompactString(_Amount));
		}

		return "0";
	}

	public GameObject GetLabel(List<Chip> _Chips)
	{
		if (_Chips == null) return null;

		GameObject _ChipLabel = null;

		Chip _Chip = GetTopChip(_Chips);
		
		if (_Chip == null)
			return null;
		
		// The label is placed over the top chip but parented to the store, so it does not move
		// with that chip.
		_ChipLabel 	= CreateChipLabel(0, transform, _Chip.transform.position + (ChipWidth() + 0.001f) * Vector3.up, 
		                              GetChipLabelColor(_Chip));
		
		_ChipLabel.GetComponent<TextMesh>().text = GetTextForStackLabel(_Chips);

		return _ChipLabel;
	}
	
	/// <summary>
	/// Random.Range with integer arguments excludes the maximum, so the spin around Z is a whole
	/// number of degrees from -90 to 89.
	/// </summary>
	public static Vector3 DefaultChipAngle()
	{
		return new Vector3(-90, 0, Random.Range(-90, 90));
	}
	
	public static Quaternion ChipLabelToPlayerRotation(PlayerBase _Player)
	{
		return Quaternion.Euler(new Vector3(90, ChipLabelToPlayerAngle(_Player), 180));
	}
	
	/// <summary>
	/// Turns labels 45 degrees per seat: place index 1 gives 0 degrees, index 3 gives 90.
	/// </summary>
	public static float ChipLabelToPlayerAngle(PlayerBase _Player)
	{
		return (_Player.PlaceIndex - 1) * 45;
	}
	#endregion
	
	/// <summary>
	/// A count of zero or less falls back to DYNAMIC_CHIPS_NUM. The limit check only stops adding
	/// when the pool already holds more than 200; otherwise the whole batch is added, so 150 chips
	/// plus a batch of 100 gives 250.
	/// </summary>
	protected void PrefetchChips(int _Count = -1)
	{
		int _MAX_SIZE = DYNAMIC_CHIPS_NUM;
		int _BatchNum = 0;

		if (_Count > 0) _BatchNum = _Count;
		else _BatchNum = (int)_MAX_SIZE;
			
		if (m_ChipStore.Count > _MAX_SIZE) 
			return;

		// handle dynamic chips
		for (int i = 0; i < _BatchNum; i++)
		{
			m_ChipStore.Enqueue(PrefetchChip());
		}
	}
	
	protected virtual void InitStacks()
	{
		InitStackMesh();
	}
	
	protected void UpdateLabelColor(TextMesh _Label, string _Color, string _Text)
	{
		_Label.text = string.Format("<color={0}>{1}</color>", _Color, _Text);
	}
	
	protected abstract float GetCharacterSize(int _MaxLen, float _BaseCharacterSize);
	#region Private merhods.
	/// <summary>
	/// Makes ten copies of each serialized chip mesh that differ only in UV offset: types 0 to 4
	/// become own meshes and 5 to 9 opponent meshes.
	/// </summary>
	private void InitChipMeshes()
	{
		float chipPageV = 200/1024f;
		float chipStartPageV = 26/1024f;

		List<Mesh> _AllMyBigChips = new List<Mesh>();
		List<Mesh> _AllMySmallChips = new List<Mesh>();
		List<Mesh> _AllOppenentBigChips = new List<Mesh>();
		List<Mesh> _AllOppenentSmallChips = new List<Mesh>();

		int[] _Types = {0,1,2,3,4,5,6,7,8,9};
		foreach (int _Type in _Types)
		{
			bool _Mine		= _Type < 5;

			Mesh _BigChipMesh		= new Mesh();
			Mesh _SmallChipMesh		= new Mesh();

			_BigChipMesh.Clear();
			_SmallChipMesh.Clear();

			Vector2[] _Uvs 				= new Vector2[m_ChipMesh.uv.Length];
			Vector2[] _SmallUvs 		= new Vector2[m_ChipSmallMesh.uv.Length];
			Vector2 _T 					= Vector2.zero;

			// calc uvs
			if (!_Mine)
			{
				_T.x = chipPageV;
				_T.y = chipStartPageV + chipPageV * (_Type % 5);
			}
			else
			{
				_T.y = chipPageV * _Type;
			}

			for (int j = 0; j < m_ChipMesh.uv.Length; j++) _Uvs[j] = m_ChipMesh.uv[j] + _T;
			for (int j = 0; j < m_ChipSmallMesh.uv.Length; j++) _SmallUvs[j] = m_ChipSmallMesh.uv[j] + _T;

			_BigChipMesh.vertices 		= m_ChipMesh.vertices;
			_BigChipMesh.normals 		= m_ChipMesh.normals;
			_BigChipMesh.uv 			= _Uvs;
			_BigChipMesh.triangles 		= m_ChipMesh.triangles;

			_SmallChipMesh.vertices 	= m_ChipSmallMesh.vertices;
			_SmallChipMesh.normals 		= m_ChipSmallMesh.normals;
			_SmallChipMesh.uv 			= _SmallUvs;
			_SmallChipMesh.triangles 	= m_ChipSmallMesh.triangles;

			if (_Mine)
			{
				_AllMyBigChips.Add(_BigChipMesh);
				_AllMySmallChips.Add(_SmallChipMesh);
			}
			else
			{
				_AllOppenentBigChips.Add(_BigChipMesh);
				_AllOppenentSmallChips.Add(_SmallChipMesh);
			}
		}

		m_OwnChips 			= _AllMyBigChips.ToArray();
		m_OpponentChips 	= _AllOppenentBigChips.ToArray();

		m_OwnChipsSmall 	= _AllMySmallChips.ToArray();
		m_OpponentChipsSmall = _AllOppenentSmallChips.ToArray();
	}

	/// <summary>
	/// Builds the stack mesh from the stack prefab with every vertex and normal turned -90 degrees
	/// about X; UVs and triangles are kept as they are.
	/// </summary>
	private void InitStackMesh()
	{
		m_StackMesh		= new Mesh();
		Vector3[] _ChipVertices		= m_StackPrefab.vertices;
		Vector3[] _ChipNormals		= m_StackPrefab.normals;
		Vector2[] _ChipUVs			= m_StackPrefab.uv;
		int[] _ChipTriangles		= m_StackPrefab.triangles;
		
		m_StackMesh.Clear();
		Vector3 _Euler		= new Vector3(-90, 0, 0);
		for (int i = 0; i < _ChipVertices.Length; i++)
		{
			_ChipVertices[i] = Quaternion.Euler(_Euler) * _ChipVertices[i];
			_ChipNormals[i] = Quaternion.Euler(_Euler) * _ChipNormals[i];
		}
		m_StackMesh.vertices		= _ChipVertices;
		m_StackMesh.normals 		= _ChipNormals;
		m_StackMesh.uv				= _ChipUVs;
		m_StackMesh.triangles		= _ChipTriangles;
	}
	
	/// <summary>
	/// Own meshes come first, then opponent meshes, so the result holds ten meshes after Init.
	/// </summary>
	private Mesh[] GetMeshesOfAllColorsForBigChips()
	{
		List<Mesh> _Meshes 	= new List<Mesh>();
		
		_Meshes.AddRange(m_OwnChips);
		_Meshes.AddRange(m_OpponentChips);
		
		return _Meshes.ToArray();
	}
	
	private Mesh[] GetMeshesOfAllColorsForSmallChips()
	{
		List<Mesh> _Meshes 	= new List<Mesh>();
		
		_Meshes.AddRange(m_OwnChipsSmall);
		_Meshes.AddRange(m_OpponentChipsSmall);
		
		return _Meshes.ToArray();
	}

	/// <summary>
	/// Picks the chip with the highest world Y; on equal heights the later chip in the list wins
	/// because the comparison uses &gt;=.
	/// </summary>
	private static Chip GetTopChip(List<Chip> _Chips)
	{
		if (_Chips == null)
			return null;

		Chip _BaseChip = null;
		foreach (Chip _Chip in _Chips)
		{
			if (_Chip != null)
			{
				if (_BaseChip == null || _Chip.transform.position.y >= _BaseChip.transform.position.y)
					_BaseChip = _Chip;
			}
		}

		return _BaseChip;
	}
	#endregion

	private IChipInfoProvider m_ChipInfoProvier;

}

/// <summary>
/// Blackjack variant with its own chip height and label sizing, which builds chip stacks for an
/// amount and a dealer tray stack manager.
/// </summary>
public class ChipStoreBlackjack : ChipStoreBase
{
	public const float BLACKJACK_CHIP_HEIGHT = 0.03f;

	private ChipCreatorManager m_BlackjackStackManager;

	public GUICamera LookCamera;

	#region Public methods.
	/// <summary>
	/// Like CreateChip but ownerless: it uses the small own mesh for the type, always labels in
	/// white, takes the cost from the given provider and moves the chip to the ShadowTexture layer.
	/// </summary>
	public Chip CreateBJChip(ChipType _ChipType, IChipInfoProvider _ChipInfo)
	{
		if (m_ChipStore.Count < 20)
			PrefetchChips(100); //if there is running out of the available chips then namely do prefetch 100 chips here
		
		Chip _Chip = m_ChipStore.Dequeue();

		_Chip.Owner = null;
		_Chip.Type	= _ChipType;
		_Chip.GUICamera = LookCamera;

		_Chip.GetComponent<MeshFilter>().mesh = m_OwnChipsSmall[(int)_ChipType - 1];

		_Chip.transform.localScale = Vector3.one;
		
		Quaternion _Rotation = Quaternion.identity;
		
		if (_Chip.Label != null)
		{
			_Rotation 				= _Chip.Label.transform.rotation;
		}
		
		_Chip.transform.rotation		= Quaternion.identity;
		_Chip.transform.Rotate(ChipStoreBase.DefaultChipAngle());

		_Chip.OriginCost = _Chip.Cost	= _ChipInfo.GetChipCostByType(_ChipType);
		
		if (_Chip.Label != null)
		{
			_Chip.SetLabelRotation(_Rotation);
			UpdateLabelColor(_Chip.Label.GetComponent<TextMesh>(), "white", Utility.CashToCompactString(_Chip.Cost));
			_Chip.SetText((double)_Chip.Cost);
			_Chip.UpdateLabelPos();
		}
		
		_Chip.ChipStore		= this;
		_Chip.Small			= false;
		_Chip.InStore 		= false;
		_Chip.Enable(true);
		_Chip.LabelDisabled	= false;
		_Chip.Invisible		= false;
		_Chip.gameObject.SetLayer(LayerMask.NameToLayer("ShadowTexture"), true);
		
		return _Chip;
	}

	/// <summary>
	/// Replaces the contents of a container with a fresh stack: chips still out of the pool are
	/// utilized, the amount is split into chip types by ChipMath.ChangeChips, and the new chips are
	/// stacked upward from _Pos.
	/// </summary>
	public void CrtBjChipStack(List<Chip> _Container, IChipInfoProvider _ChipInfo, double _Amount, Vector3 _Pos, bool _ShowTotalCost = false, int _MaxChipsNum = int.MaxValue)
	{
		foreach (Chip _Chip in _Container)
		{
			if (_Chip != null)
			{
				if (!_Chip.InStore) _Chip.Utilize();
			}
		}

		_Container.Clear();

		List<ChipType> _ChipList = ChipMath.ChangeChips(_ChipInfo, (long)_Amount, true, _MaxChipsNum);
		int _Num = 0;

		long _TotalAmount = 0;
		foreach (ChipType _ChipType in _ChipList)
		{
			Chip _NewChip = CreateBJChip(_ChipType, _ChipInfo);
			// Each chip sits one chip width above the previous one; Source and Target are both set
			// to that spot so the chip starts at rest.
			_NewChip.transform.position = _Pos + Vector3.up * (_ChipInfo.ChipWidth() * _Num);
			_NewChip.Source = _NewChip.transform.position;
			_NewChip.Target = _NewChip.transform.position;
			_Num++;

			_TotalAmount += _NewChip.Cost;

			_Container.Add(_NewChip);

			// The total is written only on the last chip created, which is the top chip.
			if (_ShowTotalCost && _Num == _ChipList.Count)
			{
				_NewChip.SetText(_TotalAmount.ToString());
			}
		}

		// If the chips cannot make up the exact amount, the difference is added to the top chip's
		// fake cost. Asking for 107 with chips worth 105 and a top chip of cost 5 gives a FakeCost
		// of 7.
		if ((long)_Amount - _TotalAmount != 0 && _Container.Count > 0)
		{
			_Container[_Container.Count - 1].FakeCost = _ChipInfo.GetChipCostByType(_Container[_Container.Count - 1].Type) + ((long)_Amount - _TotalAmount);
		}
	}

	//"Tray" means Dealer tray
	public ChipCreatorManager.ChipStack CreateBlackjackStack(Vector3 _Pos, Quaternion _Rot)
	{
		// The manager is set up only on the first call, so the position and rotation passed later
		// are ignored.
		CheckInitBlackjackTrayStack(_Pos, _Rot);
		return m_BlackjackStackManager.GetStack(Vector3.zero);
	}

	public override float ChipWidth()
	{
		return BLACKJACK_CHIP_HEIGHT;
	}
	#endregion
	
	#region Private methods.

	/// <summary>
	/// Adjusts the label size by 0.04 per character below 3.5 and then scales it by 0.75. A base of
	/// 1 with a longest nominal of 5 characters gives (1 - 0.06) * 0.75 = 0.705.
	/// </summary>
	protected override float GetCharacterSize (int _MaxLen, float _BaseCharacterSize)
	{
		float _Base			= _BaseCharacterSize;
		
		float _MayMaxLen	= 3.5f;
		float _PerLenChange	= 0.04f; // every char has to change some size
		
		float _Delta		= _PerLenChange * (_MayMaxLen - _MaxLen);
		
		return (_Base + _Delta) * 0.75f;
	}
	#endregion

	#region Protected methods.
	protected override void InitStacks()
	{
		base.InitStacks();

		// Both stack materials are put back in the geometry render queue.
		m_StackMaterial.renderQueue 		= 2000;
		m_TrayStackMaterial.renderQueue 	= 2000;
	}

	/// <summary>
	/// Builds the tray stack mesh from the first small own chip mesh turned -90 degrees about X,
	/// and points the tray material along the given rotation. It reuses a child named
	/// DealerTrayStacks if one exists, otherwise it creates one with that name.
	/// </summary>
	private void CheckInitBlackjackTrayStack(Vector3 _Pos, Quaternion _Rot)
	{
		if (m_BlackjackStackManager != null)
			return;
		
		Mesh _ChipMesh			= m_OwnChipsSmall[0];
		
		Vector3[] _ChipVertices	= _ChipMesh.vertices;
		Vector3[] _ChipNormals	= _ChipMesh.normals;
		Vector2[] _ChipUVs		= _ChipMesh.uv;
		int[] _ChipTriangles	= _ChipMesh.triangles;
		
		// handle prefab
		Vector3 _Euler		= new Vector3(-90, 0, 0);
		for (int i = 0; i < _ChipVertices.Length; i++)
		{
			_ChipVertices[i] = Quaternion.Euler(_Euler) * _ChipVertices[i];
			_ChipNormals[i] = Quaternion.Euler(_Euler) * _ChipNormals[i];
		}
		
		Mesh _Mesh		= new Mesh();
		_Mesh.Clear();
		_Mesh.vertices	= _ChipVertices;
		_Mesh.normals 	= _ChipNormals;
		_Mesh.uv		= _ChipUVs;
		_Mesh.triangles	= _ChipTriangles;
		
		Vector3 _Dir	= _Rot * Vector3.forward;
		m_TrayStackMaterial.SetVector("_Direction", _Dir);
		m_TrayStackMaterial.SetFloat("_GrowDirection", 0);
		
		Transform _ManagerTransform = transform.FindChild("DealerTrayStacks");
		
		if (_ManagerTransform != null)
		{
			m_BlackjackStackManager = _ManagerTransform.GetComponent<ChipCreatorManager>();
			m_BlackjackStackManager.Init(m_TrayStackMaterial, _Mesh, _Pos, new Vector3(90, 0, 0), BLACKJACK_CHIP_HEIGHT, m_ChipMaterial, null);
		}

		if (m_BlackjackStackManager == null)
		{
			m_BlackjackStackManager 	= ChipCreatorManager.Instantiate(m_TrayStackMaterial, _Mesh, _Pos,
			                                                             new Vector3(90, 0, 0), BLACKJACK_CHIP_HEIGHT, m_ChipMaterial, null);
			m_BlackjackStackManager.transform.parent	= transform;
			m_BlackjackStackManager.transform.position	= transform.position;
			m_BlackjackStackManager.name				= "DealerTrayStacks";
		}
	}
	#endregion
}
