/// <summary>
/// Shader variants for UI drawing: blended, opaque, or font rendering.
/// </summary>
public enum UIShaderType
{
	Blend,
	Opaque,
	Font
}
