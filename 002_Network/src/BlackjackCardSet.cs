/*
 * Draws up to 32 cards with one combined mesh and one material. Init stacks 32 copies of the
 * store's static card mesh, tags each copy's uv2.x with its slot index, and SetAttribs writes each
 * slot's position, rotation and packed UV as shader vectors named after that index. GetCard reuses
 * cards returned through UtilizeCard before creating new ones up to the limit, and a new card's Id
 * equals its index in m_Cards, which LateUpdate uses as its slot. CardStore must be set before
 * Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BlackjackCardSet : MonoBehaviour
{
	#region Variables

	private const int MAX_CARD_NUM = 32;

	public BlackjackCardStore CardStore { get; set; }
	
	private Material m_Material;

	private List<Card> m_Cards = new List<Card>();
	private Queue<Card> m_FreeCard = new Queue<Card>();
	private Card.CardSprite m_BackSprite = new Card.CardSprite();

	#endregion

	#region Properties

	public bool HasFreeCard
	{
		// True while there is room to create a card or a returned card waits in the queue.
		get { return m_Cards.Count < MAX_CARD_NUM || m_FreeCard.Count > 0; }
	}

	#endregion
	
	#region Public methods
	
	public Card GetCard(CardInfo _CardInfo)
	{
		Card card;
		if (m_FreeCard.Count > 0)
		{
			card = m_FreeCard.Dequeue();
			card.Info = _CardInfo;
			return card;
		}
		else if (m_Cards.Count < MAX_CARD_NUM)
		{
			card = CreateCard();
			card.Material = m_Material;
			card.Id = m_Cards.Count;
			card.Info = _CardInfo;
			m_Cards.Add(card);
			return card;
		}
		// All 32 slots are taken; FetchCard checks HasFreeCard first to avoid this.
		return null;
	}
	
	public void UtilizeCard(Card _Card)
	{
		// Parked at y 999, the same position used to hide empty slots in Init and LateUpdate.
		_Card.transform.position = new Vector3(0, 999f, 0);
		_Card.transform.rotation = Quaternion.identity;
		_Card.transform.transform.parent = null;
		// Flagged so the next LateUpdate rewrites this slot.
		_Card.transform.hasChanged = true;
		_Card.ActionsPool.Clear();
		// With Static set, LateUpdate copies this parked transform into the slot.
		_Card.Static = true;
		m_FreeCard.Enqueue(_Card);
	}
	
	#endregion

	#region MonoBehaviour methods
	
	public void OnDestroy()
	{
		foreach (Card card in m_Cards)
			if (card != null && card.gameObject != null)
				DestroyImmediate(card.gameObject);
	}

	#endregion

	#region Private methods
	
	public void Init()
	{
		MeshFilter mf = gameObject.AddComponent<MeshFilter>();
		MeshRenderer mr = gameObject.AddComponent<MeshRenderer>();
		m_Material = new Material(CardStore.MaterialCardSet);
		mr.material = m_Material;

		Mesh mesh = new Mesh();
		List<Vector3> vertices = new List<Vector3>();
		List<Vector3> normals = new List<Vector3>();
		List<Vector2> uv = new List<Vector2>();
		List<Vector2> uv2 = new List<Vector2>();
		List<int> triangles = new List<int>();

		int[] original_triangles = CardStore.StaticCardMesh.triangles;
		Vector2[] original_uv2 = CardStore.StaticCardMesh.uv2;
		int vertex_count = CardStore.StaticCardMesh.vertexCount;
		for (int i = 0; i < MAX_CARD_NUM; i++)
		{
			vertices.AddRange(CardStore.StaticCardMesh.vertices);
			normals.AddRange(CardStore.StaticCardMesh.normals);
			uv.AddRange(CardStore.StaticCardMesh.uv);
			for (int j = 0, count = original_uv2.Length; j < count; j++)
				uv2.Add(new Vector2(i, original_uv2[j].y));
			for (int j = 0, count = original_triangles.Length; j < count; j++)
				triangles.Add(original_triangles[j] + i * vertex_count);
		}
		mesh.vertices = vertices.ToArray();
		mesh.normals = normals.ToArray();
		mesh.uv = uv.ToArray();
		mesh.uv2 = uv2.ToArray();
		mesh.triangles = triangles.ToArray();
		// Bounds are set by hand to a 10-unit box around the origin rather than taken from the
		// stacked copies.
		mesh.bounds = new Bounds(Vector3.zero, new Vector3(10f, 10f, 10f));
		mf.sharedMesh = mesh;

		gameObject.SetLayer(LayerMask.NameToLayer("ShadowTexture"), false);
		for (int i = 0; i < MAX_CARD_NUM; i++)
			SetAttribs(i, new Vector3(0, 999f, 0), Quaternion.identity, Vector2.zero);

		m_BackSprite.SpriteMaterial = m_Material;
		// The callback copies the back sprite's texture and rect into the shared material.
		m_BackSprite.SetSprite("Card_back", () =>
				{
			m_Material.SetTexture("_MainTex", m_BackSprite.Texture);
				m_Material.SetVector("_UVBackSide_Scale", m_BackSprite.Rect.ToVector4());
		   });
	}
	
	public void SetAttribs(int _Id, Vector3 _Pos, Quaternion _Rot, Vector2 _UV)
	{
		// Packs the UV into one float as x + y/4096, e.g. (3, 2048) gives 3.5.
		float uv = Vector2.Dot(_UV, new Vector2(1, 1f / 4096f));
		m_Material.SetVector("_AttribPosUV" + _Id, new Vector4(_Pos.x, _Pos.y, _Pos.z, uv));
		m_Material.SetVector("_AttribRot" + _Id, new Vector4(_Rot.x, _Rot.y, _Rot.z, _Rot.w));
	}
	
	private Card CreateCard()
	{
		GameObject obj = new GameObject("Card");
		Card card = obj.AddComponent<Card>();
		card.CardStore = CardStore;
		card.CardSet = this;
		return card;
	}
	
	private void LateUpdate()
	{
		for (int i = 0; i < m_Cards.Count; i++)
		{
			if (m_Cards[i].transform.hasChanged)
			{
				if (m_Cards[i].Static)
					SetAttribs(i, m_Cards[i].transform.position, m_Cards[i].transform.rotation, m_Cards[i].UV);
				else
					SetAttribs(i, new Vector3(0, 999f, 0), Quaternion.identity, m_Cards[i].UV);
				// Cleared so unchanged cards are not written again next frame.
				m_Cards[i].transform.hasChanged = false;
			}
		}
	}

	#endregion
}
