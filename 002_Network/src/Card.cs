using System;
using UnityEngine;

/// <summary>
/// A card on the table. Static cards are drawn by their BlackjackCardSet (one shared mesh, the
/// card's transform and face UV sent to the shader); while a card is animated or held by the
/// dealer it is drawn by a stand-in instead. A card with no Info shows its back.
/// </summary>
public class Card : MonoBehaviour
{
	/// <summary>
	/// A card picture from the card atlas: texture and UV rect, loaded on request.
	/// </summary>
	public class CardSprite
	{
		public Material SpriteMaterial { get; set; }
		public Texture Texture { get; private set; }
		public Rect Rect { get; private set; }

		/// <summary>
		/// Loads sprite _Name; _OnLoaded runs each time the atlas delivers it.
		/// </summary>
		public void SetSprite(string _Name, Action _OnLoaded)
		{
			CardAtlasManager.instance.Register(_Name, UIScaleMode.StretchToFill, null, (_Sprite) =>
			{
				if (_Sprite == null || _Sprite.Atlas == null)
					return;
				Texture = _Sprite.Atlas.Texture;
				Rect = _Sprite.UVs;
				if (_OnLoaded != null)
					_OnLoaded();
			});
		}

		/// <summary>
		/// Puts the loaded face on _Material: texture and UV rect.
		/// </summary>
		public void ApplyTo(Material _Material)
		{
			_Material.SetTexture("_MainTex", Texture);
			_Material.SetVector("_UVFrontSide_Scale", Rect.ToVector4());
		}
	}

	private CardInfo m_Info;
	private readonly CardSprite m_Face = new CardSprite();

	public CardInfo Info
	{
		get { return m_Info; }
		set
		{
			m_Info = value;
			UV = Vector2.zero;
			if (m_Info != null)
				m_Face.SetSprite(SpriteName(m_Info), () => { UV = m_Face.Rect.position; transform.hasChanged = true; });
		}
	}

	/// <summary>The hand the card lies in.</summary>
	public BlackjackBaseDealerAnimator.HandDescriptor PlacedHand { get; set; }

	/// <summary>Drawn by the card set (not animated).</summary>
	public bool Static { get; set; }

	/// <summary>The card has reached its hand.</summary>
	public bool ViewInHand { get; set; }

	public int PlaceIndexInHand { get; set; }

	/// <summary>Atlas position of the face, sent to the card set shader.</summary>
	public Vector2 UV { get; private set; }

	public BlackjackActionsPool ActionsPool { get; private set; }

	/// <summary>The card set's material.</summary>
	public Material Material { get; set; }

	/// <summary>Slot of the card in its card set.</summary>
	public int Id { get; set; }

	public BlackjackCardStore CardStore { get; set; }
	public BlackjackCardSet CardSet { get; set; }

	/// <summary>Atlas sprite name of a card face, e.g. "Card_14_3" for the ace of spades.</summary>
	public static string SpriteName(CardInfo _Info)
	{
		return string.Format("Card_{0}_{1}", (int)_Info.Value, (int)_Info.Suite);
	}

	void Awake()
	{
		Static = true;
		ActionsPool = gameObject.AddComponent<BlackjackActionsPool>();
	}

	/// <summary>Gives the card back to its set.</summary>
	public void Utilize()
	{
		PlacedHand = null;
		ViewInHand = false;
		m_Info = null;
		CardSet.UtilizeCard(this);
	}

	/// <summary>
	/// Shows this card on _Renderer (the dealer's hand mesh): back in slot 0, face in slot 1.
	/// </summary>
	public void CopyMaterials(SkinnedMeshRenderer _Renderer)
	{
		Material face = new Material(Material);
		if (m_Info != null && m_Face.Texture != null)
			m_Face.ApplyTo(face);
		_Renderer.materials = new Material[] { Material, face };
	}
}
