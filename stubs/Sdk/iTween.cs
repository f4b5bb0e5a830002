// Stands in for iTween, the Hashtable-driven tweening component: ScaleTo and ScaleFrom, with the
// keys the game passes ("scale", "time", "easetype" of "linear" or "easeOutQuad"). The tween is a
// component added to the target that changes its localScale each frame and removes itself at the end.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    private Vector3 m_From;
    private Vector3 m_To;
    private float m_Time;
    private float m_Elapsed;
    private string m_EaseType;

    /// <summary>
    /// Scales _Target from its current scale to args["scale"].
    /// </summary>
    public static void ScaleTo(GameObject _Target, Hashtable _Args)
    {
        Launch(_Target, _Target.transform.localScale, (Vector3)_Args["scale"], _Args);
    }

    /// <summary>
    /// Sets _Target to args["scale"] at once and scales it back to the scale it had.
    /// </summary>
    public static void ScaleFrom(GameObject _Target, Hashtable _Args)
    {
        Vector3 current = _Target.transform.localScale;
        _Target.transform.localScale = (Vector3)_Args["scale"];
        Launch(_Target, (Vector3)_Args["scale"], current, _Args);
    }

    /// <summary>
    /// Without "time" the tween lasts one second, as in iTween; ease types other than easeOutQuad
    /// (the only one the game names) run linear.
    /// </summary>
    private static void Launch(GameObject _Target, Vector3 _From, Vector3 _To, Hashtable _Args)
    {
        iTween tween = _Target.AddComponent<iTween>();
        tween.m_From = _From;
        tween.m_To = _To;
        tween.m_Time = _Args.ContainsKey("time") ? System.Convert.ToSingle(_Args["time"]) : 1.0f;
        tween.m_EaseType = _Args.ContainsKey("easetype") ? _Args["easetype"].ToString() : "linear";
    }

    private void Update()
    {
        m_Elapsed += Time.deltaTime;
        float progress = m_Time > 0.0f ? Mathf.Clamp01(m_Elapsed / m_Time) : 1.0f;
        transform.localScale = Vector3.Lerp(m_From, m_To, Ease(progress));
        if (progress >= 1.0f)
        {
            Destroy(this);
        }
    }

    private float Ease(float _Progress)
    {
        if (m_EaseType == "easeOutQuad")
        {
            return -_Progress * (_Progress - 2.0f);
        }
        return _Progress;
    }
}
