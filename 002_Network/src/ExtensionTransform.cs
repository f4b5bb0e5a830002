using UnityEngine;

/// <summary>
/// Transform helpers.
/// </summary>
public static class ExtensionTransform
{
	/// <summary>
	/// Places the transform at the world pose of a TRS matrix (e.g. another object's
	/// localToWorldMatrix): its position, rotation and scale.
	/// </summary>
	public static void FromMatrix4x4(this Transform _Transform, Matrix4x4 _Matrix)
	{
		_Transform.position = _Matrix.GetPosition();
		_Transform.rotation = _Matrix.GetRotation();
		Vector3 scale = _Matrix.lossyScale;
		if (_Transform.parent != null)
		{
			Vector3 parent = _Transform.parent.lossyScale;
			scale = new Vector3(scale.x / parent.x, scale.y / parent.y, scale.z / parent.z);
		}
		_Transform.localScale = scale;
	}
}
