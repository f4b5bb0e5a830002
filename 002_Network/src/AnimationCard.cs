using UnityEngine;

/// <summary>
/// The animated stand-in of a card (a skinned card model that bends while it flies): shows the
/// face of Info on its face material.
/// </summary>
public class AnimationCard : MonoBehaviour
{
	private readonly Card.CardSprite m_Face = new Card.CardSprite();
	private CardInfo m_Info;

	public Material FaceMaterial { get; set; }
	public Material BackMaterial { get; set; }

	/// <summary>Root bone of the card model.</summary>
	public Transform RootTransform { get; set; }

	public CardInfo Info
	{
		get { return m_Info; }
		set
		{
			m_Info = value;
			if (m_Info == null)
				return;
			m_Face.SpriteMaterial = FaceMaterial;
			m_Face.SetSprite(Card.SpriteName(m_Info), () => m_Face.ApplyTo(FaceMaterial));
		}
	}
}
