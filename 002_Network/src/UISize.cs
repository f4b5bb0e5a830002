/// <summary>
/// A width and height in interface units.
/// </summary>
[System.Serializable]
public struct UISize
{
	public float width;
	public float height;

	public UISize(float _Width, float _Height)
	{
		width = _Width;
		height = _Height;
	}

	public static UISize Zero
	{
		get { return new UISize(0f, 0f); }
	}

	public override string ToString()
	{
		return string.Format("({0}, {1})", width, height);
	}
}
