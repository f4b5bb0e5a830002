/*
 * Static helpers for the UI layer: aligning an element inside a rectangle, frame-rate independent
 * easing and damping, computing the shift that keeps a rectangle inside an area or around a point,
 * and creating UI nodes from new objects, a pool or Resources prefabs. The easing and damping
 * methods clamp the frame time to one second and replay it as 1 ms steps. Node creation reports to
 * optional per-type statistics, which stay off until EnableStats creates the shared dictionary and
 * can be printed or dropped later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UITools
{
    /// <summary>
    /// Per-type node and vertex counters; null means statistics are off and every logging call does
    /// nothing.
    /// </summary>
    private static Dictionary<Type, StatsTypeDescr> m_Stats = null;

    /// <summary>
    /// Returns the left x of an element of width _Width placed in _Rect; for a rect at x 10, width
    /// 100, an element 40 wide centred starts at 10 + 30 = 40.
    /// </summary>
    public static float GetHorzOffset(Rect _Rect, float _Width, TextAnchor _Alignment)
    {
        switch (_Alignment)
        {
            case TextAnchor.LowerLeft:
            case TextAnchor.MiddleLeft:
            case TextAnchor.UpperLeft: return _Rect.x;

            case TextAnchor.LowerCenter:
            case TextAnchor.MiddleCenter:
            case TextAnchor.UpperCenter: return _Rect.x + (_Rect.width - _Width) * 0.5f;

            case TextAnchor.LowerRight:
            case TextAnchor.MiddleRight:
            case TextAnchor.UpperRight: return _Rect.x + (_Rect.width - _Width);
        }

        return 0;
    }

    /// <summary>
    /// Returns the top y for an element of height _Height; Lower anchors put it at y + (height -
    /// _Height), so y grows downward here, and Upper anchors return y itself.
    /// </summary>
    public static float GetVertOffset(Rect _Rect, float _Height, TextAnchor _Alignment)
    {
        switch (_Alignment)
        {
            case TextAnchor.LowerLeft:
            case TextAnchor.LowerCenter:
            case TextAnchor.LowerRight: return _Rect.y + (_Rect.height - _Height);

            case TextAnchor.MiddleLeft:
            case TextAnchor.MiddleCenter:
            case TextAnchor.MiddleRight: return _Rect.y + (_Rect.height - _Height) * 0.5f;

            case TextAnchor.UpperLeft:
            case TextAnchor.UpperCenter:
            case TextAnchor.UpperRight: return _Rect.y;
        }

        return 0;
    }

    /// <summary>
    /// Applies the scalar spring factor below as the interpolation weight between the two vectors.
    /// </summary>
    public static Vector2 SpringLerp(Vector2 _From, Vector2 _To, float _Strength, float _DeltaTime)
    {
        return Vector2.Lerp(_From, _To, SpringLerp(_Strength, _DeltaTime));
    }

    /// <summary>
    /// Eases a value from 0 toward 1 in round(dt*1000) steps of weight 0.001*strength, giving
    /// 1-(1-0.001*strength)^steps; strength 10 over 0.1 s makes 100 steps and about 0.634. A frame
    /// shorter than 0.5 ms, or a negative one, makes no steps and returns 0.
    /// </summary>
    public static float SpringLerp(float _Strength, float _DeltaTime)
    {
        if (_DeltaTime > 1f) _DeltaTime = 1f;
        int Steps = Mathf.RoundToInt(_DeltaTime * 1000f);
        _DeltaTime = 0.001f * _Strength;
        float Start = 0;

        for (int i = 0; i < Steps; ++i)
        {
            Start = Mathf.Lerp(Start, 1, _DeltaTime);
        }

        return Start;
    }

    /// <summary>
    /// Same stepping as the factor above, but moves _From toward _To directly; with zero steps
    /// _From comes back unchanged.
    /// </summary>
    public static float SpringLerp(float _From, float _To, float _Strength, float _DeltaTime)
    {
        if (_DeltaTime > 1f) _DeltaTime = 1f;
        int Steps = Mathf.RoundToInt(_DeltaTime * 1000f);
        _DeltaTime = 0.001f * _Strength;

        for (int i = 0; i < Steps; ++i)
        {
            _From = Mathf.Lerp(_From, _To, _DeltaTime);
        }

        return _From;
    }

    /// <summary>
    /// Damps toward a resting velocity of zero.
    /// </summary>
    public static Vector2 SpringDampen(ref Vector2 _Velocity, float _Strength, float _DeltaTime)
    {
        return SpringDampen(ref _Velocity, _Strength, _DeltaTime, Vector2.zero);
    }

    /// <summary>
    /// Each 1 ms step adds velocity*0.06 to the returned offset, then pulls _Velocity toward
    /// _DefaultVelocity by the fraction strength*0.001; the caller's velocity is updated through
    /// ref. Velocity (100,0), strength 10, 2 ms: offsets 6 then 5.94, velocity 99 then 98.01,
    /// result (11.94,0).
    /// </summary>
    public static Vector2 SpringDampen(ref Vector2 _Velocity, float _Strength, float _DeltaTime, Vector2 _DefaultVelocity)
    {
        if (_DeltaTime > 1f) _DeltaTime = 1f;
        float Factor = 1f - _Strength * 0.001f;
        int Steps = Mathf.RoundToInt(_DeltaTime * 1000f);
        Vector2 Offset = Vector2.zero;

        for (int i = 0; i < Steps; ++i)
        {
            Offset += _Velocity * 0.06f;
            _Velocity = _Velocity + (1f - Factor) * (_DefaultVelocity - _Velocity);
        }

        return Offset;
    }

    public static Vector2 ConstrainRect(Rect _Rect, Rect _Area)
    {
        return ConstrainRect(new Vector2(_Rect.xMin, _Rect.yMin),
                             new Vector2(_Rect.xMax, _Rect.yMax),
                             new Vector2(_Area.xMin, _Area.yMin),
                             new Vector2(_Area.xMax, _Area.yMax));
    }

    /// <summary>
    /// Returns the shift that makes _Rect reach _Point: a rect spanning x 50..80 with point x 30
    /// gives -20, the same rect with point x 100 gives +20.
    /// </summary>
    public static Vector2 ConstrainRect(Rect _Rect, Vector2 _Point)
    {
        Vector2 ret = Vector2.zero;

        if (_Rect.xMin > _Point.x)
            ret.x += _Point.x - _Rect.xMin;

        if (_Rect.xMax < _Point.x)
            ret.x -= _Rect.xMax - _Point.x;

        if (_Rect.yMin > _Point.y)
            ret.y += _Point.y - _Rect.yMin;

        if (_Rect.yMax < _Point.y)
            ret.y -= _Rect.yMax - _Point.y;

        return ret;
    }

    /// <summary>
    /// Returns the shift that moves the rect inside the area. On an axis where the rect is larger,
    /// the area is first widened by the excess on both sides, so the rect may slide within that
    /// margin: area 0..100 and rect 20..170 make the area -50..150 and yield x -20. After widening,
    /// at most one bound per axis can apply.
    /// </summary>
    public static Vector2 ConstrainRect(Vector2 _MinRect, Vector2 _MaxRect, Vector2 _MinArea, Vector2 _MaxArea)
    {
        Vector2 ret = Vector2.zero;

        float offsetRectSizeX = _MaxRect.x - _MinRect.x;
        float offsetRectSizeY = _MaxRect.y - _MinRect.y;

        float offseAreaSizeX = _MaxArea.x - _MinArea.x;
        float offseAreaSizeY = _MaxArea.y - _MinArea.y;

        if (offsetRectSizeX > offseAreaSizeX)
        {
            float offset = offsetRectSizeX - offseAreaSizeX;
            _MinArea.x -= offset;
            _MaxArea.x += offset;
        }

        if (offsetRectSizeY > offseAreaSizeY)
        {
            float offset = offsetRectSizeY - offseAreaSizeY;
            _MinArea.y -= offset;
            _MaxArea.y += offset;
        }

        if (_MinRect.x < _MinArea.x)
            ret.x += _MinArea.x - _MinRect.x;

        if (_MaxRect.x > _MaxArea.x)
            ret.x -= _MaxRect.x - _MaxArea.x;

        if (_MinRect.y < _MinArea.y)
            ret.y += _MinArea.y - _MinRect.y;

        if (_MaxRect.y > _MaxArea.y)
            ret.y -= _MaxRect.y - _MaxArea.y;

        return ret;
    }

    /// <summary>
    /// Adds the component to a fresh object on the UI layer; the as-cast returns null if _Type is
    /// not a UINode, while the component stays added.
    /// </summary>
    public static UINode CreateObject(Type _Type)
    {
        GameObject go = new GameObject();
        go.layer = Layers.UI;
        return go.AddComponent(_Type) as UINode;
    }

    public static T CreateObject<T>() where T : UINode
    {
        GameObject go = new GameObject();
        go.layer = Layers.UI;
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Takes the node from UIPool instead of a new object, names it, counts it in the statistics
    /// and links it under _Group when _Group passes IsNotNULL.
    /// </summary>
    public static T CreateObject<T>(UINode _Group, string _Name) where T : UINode
    {
        T ret = UIPool.CreateObject<T>();

        ret.name = _Name;

        LogNodeCreation(typeof(T));

        if (_Group.IsNotNULL())
        {
            _Group.LinkChild(ret);
        }

        return ret;
    }

    /// <summary>
    /// Loads a prefab by Resources path, instantiates it on the UI layer and returns its component
    /// T, or null after logging when the prefab or the component is missing.
    /// </summary>
    public static T InstantiateObject<T>(UINode _Group, string _Name, string _Filename) where T : MonoBehaviour
    {
        GameObject go = Resources.Load<GameObject>(_Filename);

        if (go == null)
        {
            Print.LogError("Couldn't load prefab: " + _Filename);
            return null;
        }

        GameObject goi = GameObject.Instantiate<GameObject>(go);

        if (goi == null)
        {
            Print.LogError("Couldn't instantiate gameObject for predab " + _Filename);
        }

        goi.layer = Layers.UI;
        T ret = goi.GetComponent<T>();

        // A UINode component for which IsNULL holds counts as missing too; the instance is
        // destroyed so no orphan object remains.
        if (ret == null || (ret is UINode && (ret as UINode).IsNULL()))
        {
            Print.LogError("Couldn't find component " + typeof(T).ToString() + " on prefab " + _Filename);
            GameObject.Destroy(goi);

            return null;
        }

        ret.name = _Name;

        LogNodeCreation(typeof(T));

        // UINode results are linked through LinkChild; other components are only reparented by
        // transform.
        if (_Group.IsNotNULL())
        {
            if (ret is UINode)
            {
                _Group.LinkChild(ret as UINode);
            }
            else
            {
                ret.transform.parent = _Group.transform;
            }
        }

        return ret;
    }

    #region Stats methods
    /// <summary>
    /// Creates a fresh dictionary, so any counts from an earlier enabled period are discarded.
    /// </summary>
    public static void EnableStats()
    {
        m_Stats = new Dictionary<Type, StatsTypeDescr>();
    }

    /// <summary>
    /// Adds an entry for the type on first sight, then increments its node count.
    /// </summary>
    public static void LogNodeCreation(Type _Type)
    {
        if (m_Stats != null)
        {
            StatsTypeDescr descr = null;

            if (!m_Stats.TryGetValue(_Type, out descr))
            {
                m_Stats.Add(_Type, descr = new StatsTypeDescr());
            }

            ++descr.Count;
        }
    }

    /// <summary>
    /// Accumulates vertex totals per type, creating the entry like LogNodeCreation does, so a type
    /// can have vertices with a node count of 0.
    /// </summary>
    public static void LogMeshVertices(Type _Type, int _Vertices)
    {
        if (m_Stats != null)
        {
            StatsTypeDescr descr = null;

            if (!m_Stats.TryGetValue(_Type, out descr))
            {
                m_Stats.Add(_Type, descr = new StatsTypeDescr());
            }

            descr.Vertices += _Vertices;
        }
    }

    /// <summary>
    /// Logs one line per type, then totals summed over all types; does nothing while statistics are
    /// off.
    /// </summary>
    public static void PrintStats()
    {
        if (m_Stats == null)
            return;

        Print.LogError("-------- UI Stats --------");
        int Count = 0, Vertex = 0;

        foreach (var item in m_Stats)
        {
            Print.LogError(string.Format("{0}: {1} ({2} vertices)", item.Key.Name, item.Value.Count, item.Value.Vertices));
            Count += item.Value.Count;
            Vertex += item.Value.Vertices;
        }

        Print.LogError("Total vertices: " + Vertex);
        Print.LogError("Total nodes: " + Count);
    }

    public static void DisableStats()
    {
        m_Stats = null;
    }
    #endregion

    /// <summary>
    /// Mutable accumulator held by reference in the dictionary, so incrementing it through descr
    /// updates the stored entry.
    /// </summary>
    private class StatsTypeDescr
    {
        public int Count;
        public int Vertices;
    }
}
