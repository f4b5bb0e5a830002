/// <summary>
/// Two strategies for UI optimization, Follow or Parallel, with Follow as the zero value.
/// </summary>
public enum UIOptimizeStrategy
{
	Follow,
	Parallel
}
