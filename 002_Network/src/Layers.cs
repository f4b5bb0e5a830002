/// <summary>
/// Layer numbers the interface draws on, as set up in the project's layer table: 5 is Unity's
/// built-in UI layer; the hidden layer is left out of the UI camera's culling mask, and the four
/// corner layers carry the multiview slots.
/// </summary>
public static class Layers
{
	public const int UI = 5;
	public const int Hidden = 8;
	public const int LT_UI = 9;
	public const int RT_UI = 10;
	public const int LB_UI = 11;
	public const int RB_UI = 12;

	/// <summary>
	/// Culling-mask bits of the given layers; e.g. { 9, 10 } gives 0x600.
	/// </summary>
	public static int GetFlags(int[] _Layers)
	{
		int flags = 0;
		foreach (int layer in _Layers)
		{
			flags |= 1 << layer;
		}
		return flags;
	}
}
