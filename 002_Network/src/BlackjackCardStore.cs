/*
 * Pools two kinds of cards: animated cards instantiated from the AnimationCard prefab, each with
 * its own copies of the face and back materials, and static cards served by BlackjackCardSet
 * batches. Init must run before fetching; it creates four animated cards and one set. FetchCard
 * uses the first set with room and adds a set once all are full, while FetchAnimationCard attaches
 * a pooled or new animated card under a given card and UtilizeCard returns it inactive under this
 * store.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlackjackCardStore : MonoBehaviour
{
	#region Variables

	private const int MAX_CARDS_NUM = 4;
	public	const int UP_CARD_RQ = 3003;
	public	const int DOWN_CARD_RQ = 3000;

	[SerializeField]
	private Material m_MaterialFace;
	[SerializeField]
	private Material m_MaterialBack;
	[SerializeField]
	private Animation AnimationCard;

	[SerializeField]
	public Mesh StaticCardMesh;
	[SerializeField]
	public Material MaterialCardSet;

	private Queue<AnimationCard> m_CardStore = new Queue<AnimationCard>();
	private List<BlackjackCardSet> m_CardSet = new List<BlackjackCardSet>();

	#endregion

	#region Public methods
	
	public void HardReset()
	{
		DestroyCardSet();
		// Replaces all sets and their cards with one fresh set; pooled animated cards remain.
		m_CardSet.Add(CreateCardSet());
	}

	#endregion
	
	#region MonoBehaviour methods
	
	public void Init()
	{
		AnimationCard.playAutomatically = false;
		for (int i = 0; i < MAX_CARDS_NUM; i++)
			m_CardStore.Enqueue(CreateAnimationCard());
		m_CardSet.Add(CreateCardSet());
	}

	public Card FetchCard(CardInfo _CardInfo)
	{
		foreach (BlackjackCardSet set in m_CardSet)
			if (set.HasFreeCard)
				return set.GetCard(_CardInfo);
		m_CardSet.Add(CreateCardSet());
		// The new set is last in the list and has all 32 slots free.
		return m_CardSet[m_CardSet.Count - 1].GetCard(_CardInfo);
	}

	public AnimationCard FetchAnimationCard(Card _Card)
	{
		AnimationCard card = null;
		if (m_CardStore.Count > 0)
		{
			card = m_CardStore.Dequeue();
		}
		else
		{
			// The pool grows on demand, so MAX_CARDS_NUM sets only the starting count.
			card = CreateAnimationCard();
		}
		card.Info = _Card.Info;
		card.gameObject.SetActive(true);
		card.transform.parent = _Card.transform;
		card.transform.localPosition = Vector3.zero;
		card.transform.localRotation = Quaternion.identity;
		return card;
	}
	
	public void UtilizeCard(AnimationCard _Card)
	{
		m_CardStore.Enqueue(_Card);
		_Card.gameObject.SetActive(false);
		if (_Card.transform.parent != transform)
			_Card.transform.parent = transform;
	}
	
	public void UtilizeCard(Card _Card)
	{
		_Card.Utilize();
	}
	
	#endregion

	#region MonoBehaviour methods
	
	private void OnDestroy()
	{
		while (m_CardStore.Count > 0)
		{
			AnimationCard card = m_CardStore.Dequeue();
			if (card != null)
				DestroyImmediate(card.gameObject);
		}
		m_CardStore.Clear();
		DestroyCardSet();
	}

	#endregion
	
	#region Private methods
	
	private void DestroyCardSet()
	{
		foreach (BlackjackCardSet set in m_CardSet)
		{
			// The set's OnDestroy is called directly so its card objects are removed together with
			// the set.
			set.OnDestroy();
			if (set != null && set.gameObject != null)
				DestroyImmediate(set.gameObject);
		}
		m_CardSet.Clear();
	}
	
	private AnimationCard CreateAnimationCard()
	{
		Animation anim = Instantiate(this.AnimationCard) as Animation;
		GameObject face = anim.transform.FindChild("Card_SkinMesh_01").gameObject;
		GameObject back = anim.transform.FindChild("bn_Card_Root_02").gameObject;
		// Create face material
		Material face_mat = new Material(m_MaterialFace);
		// Create back material
		Material back_mat = new Material(m_MaterialBack);

		// Create materials 
		SkinnedMeshRenderer smr = face.GetComponent<SkinnedMeshRenderer>();
		// Each animated card owns its material copies, so changing one card's materials leaves the
		// others untouched.
		smr.materials = new Material[]{back_mat, face_mat};
		// Create component
		AnimationCard card = anim.gameObject.AddComponent<AnimationCard>();
		card.FaceMaterial = face_mat;
		card.BackMaterial = back_mat;
		card.RootTransform = back.transform;
		// Starts inactive until FetchAnimationCard activates it.
		card.gameObject.SetActive(false);
		return card;
	}

	private BlackjackCardSet CreateCardSet()
	{
		GameObject new_set_obj = new GameObject("CardSet");
		BlackjackCardSet set = new_set_obj.AddComponent<BlackjackCardSet>();
		set.CardStore = this;
		set.Init();
		return set;
	}
	

	#endregion
}
