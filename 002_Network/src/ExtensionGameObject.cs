using UnityEngine;

public static class ExtensionGameObject
{
    /// <summary>
    /// Sets the layer of the object and, when _Recursive, of every object below it.
    /// </summary>
    public static void SetLayer(this GameObject _Object, int _Layer, bool _Recursive)
    {
        _Object.layer = _Layer;
        if (!_Recursive)
            return;
        Transform transform = _Object.transform;
        for (int index = 0; index < transform.childCount; ++index)
        {
            SetLayer(transform.GetChild(index).gameObject, _Layer, true);
        }
    }
}
