using UnityEngine;

/// <summary>
/// One input event passed down the node tree: a touch, a key or a gesture. A node that handles it
/// sets its Type to Used, so later nodes skip it. Positions are in the UI camera's world units.
/// </summary>
public class UIEvent
{
	/// <summary>
	/// When set, every node that receives an event logs it, and the node that uses it is outlined.
	/// </summary>
	public static bool IsDebug = false;

	public UIEventType Type { get; set; }

	public Vector2 Position { get; set; }

	/// <summary>
	/// Movement since the previous event of the same touch, in world units.
	/// </summary>
	public Vector2 Delta { get; set; }

	public KeyCode KeyCode { get; set; }

	public UIEventSource SourceType { get; set; }

	public UIEventDirection Direction { get; set; }

	/// <summary>
	/// The type without the Check flag, so a hit query reads as the input it asks about.
	/// </summary>
	public UIEventType ClearType
	{
		get { return Type & ~UIEventType.Check; }
	}

	/// <summary>
	/// True for a hit query (UIRender.Check) rather than real input.
	/// </summary>
	public bool IsCheck
	{
		get { return (Type & UIEventType.Check) != 0; }
	}

	/// <summary>
	/// The event position in the local space of _Transform.
	/// </summary>
	public Vector2 GetLocalPosition(Transform _Transform)
	{
		return _Transform.InverseTransformPoint(new Vector3(Position.x, Position.y, 0f));
	}

	/// <summary>
	/// Logs the event as seen by _Node: its touch rect and the local point.
	/// </summary>
	public void Log(UINode _Node, Rect _Rect, Vector2 _Point)
	{
		if (IsDebug)
		{
			Print.Log(string.Format("Event {0} at node {1}: rect {2}, point {3}", Type, _Node.Name, _Rect, _Point));
		}
	}

	/// <summary>
	/// Logs the event after it went through all groups; Used means a node took it.
	/// </summary>
	public void Log()
	{
		if (IsDebug)
		{
			Print.Log(string.Format("Event processed: {0} at {1} from {2}", Type, Position, SourceType));
		}
	}
}
