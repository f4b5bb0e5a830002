/*
 * Abstract node whose subclasses state whether they link to a list.
 */
using UnityEngine;

public abstract class UIBasePrivateView : UINode
{
	public abstract bool LinkToList { get; }
}
