/// <summary>
/// Null checks that also see through Unity's destroyed-object equality.
/// </summary>
public static class CSharpDirty
{
	/// <summary>
	/// True for a null reference; a poker table info has no engine object behind it, so a plain
	/// reference check is all it needs.
	/// </summary>
	public static bool IsNULL(object _Object)
	{
		UnityEngine.Object engineObject = _Object as UnityEngine.Object;
		if (engineObject is object)
			return engineObject == null;
		return _Object == null;
	}
}
