using UnityEngine;

public static class ExtensionVector
{
    /// <summary>
    /// Returns the vector with x and y replaced and z kept.
    /// </summary>
    public static Vector3 SetXY(this Vector3 _Vector, Vector2 _XY)
    {
        return new Vector3(_XY.x, _XY.y, _Vector.z);
    }

    public static Vector3 ToVector3(this Vector2 _Vector)
    {
        return new Vector3(_Vector.x, _Vector.y, 0f);
    }
}
