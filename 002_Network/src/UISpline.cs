/*
 * Builds a cubic Hermite spline from nodes with positions, tangents and colors, and turns it into
 * a list of colored points for drawing and editor gizmos. SplineLocal joins adaptive samples of
 * each node pair taken by FromTo, which adds midpoints only where the curve bends past
 * DivisionLimit. SplineWorld offsets those points by the transform position.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class UISpline : UINode {
	#region Public Fields

	public UISplineNode[] Nodes;

	public bool  Closed = false;
	public float Width = 5f;
	public float DivisionLimit = 1f;

	#endregion

	#region Interface

	public static UISpline Create(UINode _Parent, string _ID, Rect _Rect) {
		UISpline obj = UITools.CreateObject<UISpline>(_Parent, _ID);
		obj.Create(_Rect);
		return obj;
	}

	protected virtual void OnDrawGizmos() {
		List<UISplinePoint> list = SplineWorld;
		for(int i = 0; i < list.Count - 1; i++) {
			Gizmos.color = list[i].Color;
			Gizmos.DrawLine(list[i].Position, list[i + 1].Position);
		}
		if(Closed && list.Count > 0) {
			Gizmos.color = list[list.Count - 1].Color;
			Gizmos.DrawLine(list[list.Count - 1].Position, list[0].Position);
		}
	}

	protected override void OnDrawGizmosSelected() {
		base.OnDrawGizmosSelected();

		Vector3 point = transform.position;
		Gizmos.color = Color.blue;
		if (Nodes != null)
		foreach(var node in Nodes) {
			Gizmos.DrawLine(point + node.Position, point + node.Position + node.Tangent);
		}
	}

	#endregion

	#region Functionality

	/// <summary>
	/// Hermite basis at t: at t = 0.5 the weights are 0.5 on each position, 0.125 on A's tangent
	/// and -0.125 on B's.
	/// </summary>
	public static Vector3 Division(UISplineNode _A, UISplineNode _B, float _Proportion) {
		float t = _Proportion;
		float t2 = t * t;
		float t3 = t * t * t;

		return (2 * t3 - 3 * t2 + 1) * _A.Position + (t3 - 2 * t2 + t) * _A.Tangent + (-2 * t3 + 3 * t2) * _B.Position + (t3 - t2) * _B.Tangent;
	}

	#endregion
	
	#region C# properties

	public List<UISplinePoint> SplineWorld {
		get { return SplineLocal.Select(s => new UISplinePoint(s.Position + transform.position, s.Color)).ToList(); }
	}

	public List<UISplinePoint> SplineLocal {
		get {
			List<UISplinePoint> points = new List<UISplinePoint>();
			// Fewer than two nodes give an empty list. A closed spline adds the segment back to
			// the first node. An open one ends with the last node, since FromTo drops each
			// segment's end point to avoid duplicates.
			if(Nodes != null && Nodes.Length >= 2) {
				for(int i = 0; i < Nodes.Length - 1; i++) {
					points.AddRange(FromTo(Nodes[i], Nodes[i + 1]));
				}
				if(Closed) {
					points.AddRange(FromTo(Nodes[Nodes.Length - 1], Nodes[0]));
				} else {
					points.Add(Nodes[Nodes.Length - 1].ToPoint());
				}
			}
			return points;
		}
	}

	public List<UISplinePoint> FromTo(UISplineNode _A, UISplineNode _B) {
		var points = new SortedDictionary<float, UISplinePoint>();
		points[0f] = _A.ToPoint();
		points[1f] = _B.ToPoint();

		// Lineal division
		for(int division = 2; division <= 128; division *= 2) {
			bool found = false;
			for(int i = 1; i < division; i += 2) {
				UISplinePoint prevPoint, postPoint;
				if(!points.TryGetValue(((float) i - 1) / division, out prevPoint) || !points.TryGetValue(((float) i + 1) / division, out postPoint)) continue;
				float prop = (float) i / division;
				Vector3 spline = Division(_A, _B, prop);
				// The size of the cross product of the vectors to the two neighbours is twice the
				// triangle area they span, so a near-straight stretch scores below the limit and
				// is skipped.
				float dev = Vector3.Cross(postPoint.Position - spline, prevPoint.Position - spline).magnitude;
				if(dev < DivisionLimit) continue;
				found = true;
				points.Add(prop, new UISplinePoint(spline, _A.Color * (1 - prop) + _B.Color * prop));
			}
			// A pass that adds no point ends the refinement, since later passes need new
			// neighbours.
			if(!found) break;
		}

		points.Remove(1f);
		List<UISplinePoint> list = points.Values.ToList();
		return list;
	}

	#endregion

	#region Internal

	protected void CopyFrom(UISpline _Original) {
		if(_Original.IsNULL()) {
			Print.LogError("Can't copy from null!");
			return;
		}

		// Arrays are references, so the copy shares the original's node array instead of cloning
		// the nodes.
		Nodes  = _Original.Nodes;
		Closed = _Original.Closed;
		Width = _Original.Width;
		DivisionLimit = _Original.DivisionLimit;
	}

	#endregion
}

[System.Serializable]
public class UISplineNode {

	#region Public Fields

	public Vector3 Position;
	public Vector3 Tangent;

	public Color Color;

	#endregion

	#region Interface

	public UISplineNode Clone() {
		return new UISplineNode() {
			Position = Position,
			Tangent  = Tangent,
			Color    = Color,
		};
	}

	public UISplinePoint ToPoint() {
		return new UISplinePoint(Position, Color);
	}

	#endregion
}

public struct UISplinePoint {
	public readonly Vector3 Position;
	public readonly Color Color;

	public UISplinePoint(Vector3 _Position, Color _Color) {
		Position = _Position;
		Color = _Color;
	}
}
