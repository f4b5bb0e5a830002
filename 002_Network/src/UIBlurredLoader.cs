using System;

/// <summary>
/// The full-screen loader shown over a blurred screen while a scene changes. One instance at a
/// time; DestroyInstance removes it.
/// </summary>
public class UIBlurredLoader : UINode
{
    private static UIBlurredLoader m_Instance = null;

    /// <summary>
    /// Removes the loader if there is one, then calls _OnDestroyed.
    /// </summary>
    public static void DestroyInstance(Action _OnDestroyed = null)
    {
        if (m_Instance.IsNotNULL())
            m_Instance.Remove();
        m_Instance = null;
        if (_OnDestroyed != null)
            _OnDestroyed();
    }

    protected override void DoAwake()
    {
        base.DoAwake();
        if (m_Instance.IsNotNULL())
            m_Instance.Remove();
        m_Instance = this;
    }
}
