/*
 * Abstract base for dialog nodes that expose an identifying ID plus Show and Hide.
 */
using UnityEngine;

[AddComponentMenu("UI/Dialog")]
public abstract class UIDialog : UINode
{
	public enum BehaviourType
	{
		Nothing = 0,
		HideIfInvisible = 1,
		HideIfHidden = 2
	}

	public abstract string ID { get; }

	public abstract void Hide();

	public abstract void Show();
}
