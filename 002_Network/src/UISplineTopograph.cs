/*
 * Yields points roughly Distance apart along the spline, converted to world space, starting at the
 * first node; in the editor they are drawn as blue gizmo spheres.
 */
using System.Collections.Generic;
using UnityEngine;

public class UISplineTopograph : UISpline
{
    ///--------------------------------------------------------------------------------
	public static UISplineTopograph Create( UINode _Parent, string _ID, Rect _Rect, string _FileName )
    {
        UISplineTopograph instance = UITools.InstantiateObject<UISplineTopograph>( _Parent, _ID, _FileName );

        instance.Create( _Rect );

        return instance;
    }

    protected override void OnDrawGizmos()
    {
        base.OnDrawGizmos();
        foreach (var division in Divisions())
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawSphere(division, 1.0f);
        }
    }

    public IEnumerable<Vector3> Divisions()
    {
        if (Nodes == null || Nodes.Length == 0)
            yield break;

        Vector3 last = Nodes[0].Position;
        yield return transform.TransformPoint(last);

        for (int i = 0; i < Nodes.Length - 1; i ++)
        {
            var tMin = 0.0f;

            // Points are added on each segment until the next node lies within Distance of the
            // last point. Each point comes from a seven-step halving search on t from tMin toward
            // 1. delta reads p live, so the steps are (1-tMin)/4 down to /256, and t moves forward
            // while the candidate is closer than Distance.
            while ((Nodes[i + 1].Position - last).magnitude > Distance)
            {
                Vector3 candidate = Vector3.zero;
                float p      = 2;
                var   delta  = new System.Func<float>(() => (1 - tMin) / p);
                float t      = tMin + delta();

                float candidateDistance = 0;
                do
                {
                    candidate = UISpline.Division(Nodes[i], Nodes[i + 1], t);
                    candidateDistance = (candidate - last).magnitude;

                    p *= 2;
                    t += candidateDistance < Distance ? delta() : -delta();
                }
                while (p < 256);

                tMin = t;
                last = candidate;

                yield return transform.TransformPoint(last);
            }
        }
    }

    public float Distance = 2.0f;
}
