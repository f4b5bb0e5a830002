/*
 * Shared constants for chip animators: label colours and a fixed base Y.
 */
using UnityEngine;

public class ChipAnimatorBase : MonoBehaviour
{
	// chip animator static parameters
	public const string OWN_CHIPS_LABEL_COLOR = "white";
	public const string OPP_CHIPS_LABEL_COLOR = "black";

	public static float GetBaseY()
	{
		return 6.56f;
	}
}
