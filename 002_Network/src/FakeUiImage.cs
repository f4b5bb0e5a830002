/*
 * Runs in edit mode and holds inspector-set target, texture, camera, centering flag, rect and
 * scale mode, but declares no methods.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FakeUIImage : MonoBehaviour
{
    #region Attributes

    [SerializeField]
    private Transform m_Target;

    [SerializeField]
    private Texture2D m_Mock;

    [SerializeField]
    private Camera m_Camera;

    [SerializeField]
    private bool m_Center;

    [SerializeField]
    private Rect m_Rect;

    [SerializeField]
    private ScaleMode m_ScaleMode = ScaleMode.ScaleToFit;

    #endregion Attributes
}
