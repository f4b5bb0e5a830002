/*
 * Serializable names for the four biped limb chains, two arms and two legs.
 */
namespace RootMotion.FinalIK
{
	[System.Serializable]
	public enum FullBodyBipedChain
	{
		LeftArm,
		RightArm,
		LeftLeg,
		RightLeg
	}
}
