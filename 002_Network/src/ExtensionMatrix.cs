using UnityEngine;

/// <summary>
/// The parts of a TRS matrix (e.g. a transform's localToWorldMatrix).
/// </summary>
public static class ExtensionMatrix
{
    /// <summary>
    /// The translation (fourth column).
    /// </summary>
    public static Vector3 GetPosition(this Matrix4x4 _Matrix)
    {
        return new Vector3(_Matrix.m03, _Matrix.m13, _Matrix.m23);
    }

    public static Quaternion GetRotation(this Matrix4x4 _Matrix)
    {
        return _Matrix.rotation;
    }

    public static Vector3 GetScale(this Matrix4x4 _Matrix)
    {
        return _Matrix.lossyScale;
    }
}
