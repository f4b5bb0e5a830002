/*
 * Tests a line cast from the camera against a capsule wrapped around a chip stack. A Line is a
 * start point plus a unit direction toward V1, so its parameters are distances from V0. TestLines
 * finds the closest points between the ray and the capsule axis, and TestLineCapsuleIntersection
 * compares that gap with the radius.
 */
using System.Collections.Generic;
using UnityEngine;

public class IntersectionMathUtils
{
    #region Structures

    public struct Line
    {
        public Vector3 V0;

        public Vector3 V1;

        public Line(Vector3 _V0, Vector3 _V1)
        {
            V0 = _V0;
            V1 = _V1;
        }

        public Vector3 Point(float _T)
        {
            return V0 + Dir() * _T;
        }

        /// <summary>
        /// Returns an unsigned distance, so it matches Point's parameter only on the V1 side of V0.
        /// </summary>
        public float T(Vector3 _Point)
        {
            return (_Point - V0).magnitude;
        }

        public Vector3 Dir()
        {
            return (V1 - V0).normalized;
        }

        public override string ToString()
        {
            return string.Format("a: {0}, b: {1}", V0, V1);
        }
    }

    public struct Capsule
    {
        public Vector3 P0;

        public Vector3 P1;

        public float Radius;

        public Capsule(Vector3 _P0, Vector3 _P1, float _Radius)
        {
            P0 = _P0;
            P1 = _P1;
            Radius = _Radius;
        }

        public Line Axis
        {
            get
            {
                return new Line(P0, P1);
            }
        }

        public override string ToString()
        {
            return string.Format("a: {0}, b: {1}, r: {2}", P0, P1, Radius);
        }
    }

    public struct LineIntersection
    {
        public Line L1;

        public Line L2;

        public float T1;

        public float T2;

        public float MinDistance;
    }

    #endregion Structures

    /// <summary>
    /// The axis runs from the first chip to the last, with a fixed 0.4 radius. Null or empty input
    /// gives a zero-radius capsule at the origin.
    /// </summary>
    public static Capsule Chips2Capsule(List<Chip> _Chips)
    {
        if (_Chips == null || _Chips.Count == 0)
        {
            return default(Capsule);
        }
        var p0 = _Chips[0].transform.position;
        var p1 = _Chips[_Chips.Count - 1].transform.position;
        return new Capsule(p0, p1, 0.4f);
    }

	/// <summary>
	/// Line from the camera position through the world point 100 units deep under the screen point.
	/// </summary>
	public static Line CameraLine(Camera _Camera, Vector3 _ScreenPoint)
	{
		var p = _Camera.ScreenToWorldPoint(new Vector3(_ScreenPoint.x, _ScreenPoint.y, 100));
		return new Line(_Camera.transform.position, p);
	}

    public static bool TestLineCapsuleIntersection(Line _Line, Capsule _Capsule)
    {
        try
        {
            var intersection = TestLines(_Line, _Capsule.Axis);
            float firstBound = _Capsule.Axis.T(_Capsule.P0);
            float secondBound = _Capsule.Axis.T(_Capsule.P1);

            // The bounds are 0 and the axis length. For a line along x from the origin and an axis
            // from (2,1,0) to (2,1,5), T2 is 0 and the distance is 1, so 1 <= 0.4 returns false.
            if (intersection.T2 >= firstBound && intersection.T2 <= secondBound)
            {
                return intersection.MinDistance <= _Capsule.Radius;
            }

            // Closest approach falls past an end of the axis, so each end is tested against the
            // line instead. A single-chip capsule always lands here, since its T2 is
            // float.MaxValue.
            var tmp1 = Point2LineMinDistance(_Line, _Capsule.P0);
            var tmp2 = Point2LineMinDistance(_Line, _Capsule.P1);

            return tmp1 <= _Capsule.Radius || tmp2 < _Capsule.Radius;
        }
        catch (System.Exception e)
        {
            Print.LogError("TestLineCapsuleIntersection e: " + e.Message);
            return false;
        }
    }

    #region Utilities

    private static float Dot( Vector3 _A, Vector3 _B )
    {
        return _A.x * _B.x + _A.y * _B.y + _A.z * _B.z;
    }


    private static Vector3 VectorProduct(Vector3 u, Vector3 v)
    {
        return new Vector3(u.y * v.z - u.z * v.y, u.z * v.x - u.x * v.z, u.x * v.y - u.y * v.x);
    }

    private static float Point2LineMinDistance(Line _Line, Vector3 _Point)
    {
        Vector3 p0 = _Line.V0;
        // p1 lies one unit along the line, so the cross product's length (the parallelogram area)
        // equals the distance. A line whose V0 equals V1 yields float.MaxValue.
        Vector3 p1 = _Line.V0 + (_Line.V1 - _Line.V0).normalized;
        Vector3 point = _Point;

        float normLength = (p1 - p0).magnitude;
        if (Mathf.Approximately(0.0f, normLength))
            return float.MaxValue;
        return VectorProduct(point - p0, point - p1).magnitude / normLength;
    }

    /// <summary>
    /// Finds T1 on _L1 and T2 on _L2 where the two lines come closest; MinDistance is the gap
    /// between those points.
    /// </summary>
    private static LineIntersection TestLines(Line _L1, Line _L2)
    {
        var result = new LineIntersection();
        result.L1 = _L1;
        result.L2 = _L2;

        var a0 = _L1.V0;
        var b0 = _L2.V0;

        var c = a0 - b0;

        var a = _L1.Dir();
        var b = _L2.Dir();

        var aDa = Dot(a, a);
        var aDb = Dot(a, b);
        var bDb = Dot(b, b);
        var aDc = Dot(a, c);
        var bDc = Dot(b, c);

        var denominator = aDa * bDb - aDb * aDb;

        bool isParallel = Mathf.Approximately(denominator, 0);

        // Parallel or zero-length directions give no unique pair. T1 is then 0 and T2 projects
        // L1's start onto L2, or becomes float.MaxValue if L2 has no direction.
        if (isParallel)
        {
            result.T1 = 0;
            result.T2 = Mathf.Approximately(0, bDb) ? float.MaxValue : bDc / bDb;
        }
        else
        {
            result.T1 = (aDb * bDc - bDb * aDc) / denominator;
            result.T2 = (aDa * bDc - aDb * aDc) / denominator;
        }

        result.MinDistance = (c + a * result.T1 - b * result.T2).magnitude;

        return result;
    }

    #endregion Utilities
}
