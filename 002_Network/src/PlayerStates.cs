/// <summary>
/// Holds dealer trigger and state name strings; the lose trigger is a composite format template.
/// </summary>
public class DealerStateTriggers
{
	public static string WaitForDecision = "WaitForDecision";
	public static string SplitChipsPlayer = "SplitChipsPlayer";

	/// <summary>
	/// With string.Format, 2 gives MoveChipsPlayer2Lose.
	/// </summary>
	public static string MoveChipsPlayer_Lose = "MoveChipsPlayer{0}Lose";
}

public class DealerStateNames
{
	public static string StartPoseIdle = "StartPoseIdle";
	public static string InsuranceStartIdle02 = "InsuranceStartIdle02";
}
