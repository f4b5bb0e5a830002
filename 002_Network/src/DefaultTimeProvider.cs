/*
 * Implements ITimeProvider by forwarding to Unity's Time values and yield instructions; Instance
 * creates one shared object on first access.
 */
using UnityEngine;
using System.Collections;

public class DefaultTimeProvider : ITimeProvider {
    private static DefaultTimeProvider m_Instance;

    public static DefaultTimeProvider Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new DefaultTimeProvider();
            }
            return m_Instance;
        }
    }

    public float deltaTime
    {
        get { return Time.deltaTime; }
    }

    public float time
    {
        get { return Time.time; }
    }

    public IEnumerator WaitForNewFrame()
    {
        // Resumes the caller at the end of the current frame, after rendering.
        yield return new WaitForEndOfFrame();
    }

    public IEnumerator WaitForSeconds(float _Duration)
    {
        yield return new WaitForSeconds(_Duration);
    }
}
