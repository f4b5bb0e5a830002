/*
 * Serializable names for the full-body biped effectors: body, shoulders, thighs, hands and feet.
 */
namespace RootMotion.FinalIK
{
	[System.Serializable]
	public enum FullBodyBipedEffector
	{
		Body,
		LeftShoulder,
		RightShoulder,
		LeftThigh,
		RightThigh,
		LeftHand,
		RightHand,
		LeftFoot,
		RightFoot
	}
}
