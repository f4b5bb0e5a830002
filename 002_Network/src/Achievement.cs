/// <summary>
/// Plain data holder for one achievement's identity, icon, description and progress toward
/// completion.
/// </summary>
public class Achievement
{
	public ulong ID;
	public string Name;
	public ulong Icon;
	public string Descr;
	public int Progress;
	public int DesiredProgress;
	public bool Achieved;
	public GameID GameID;
}
