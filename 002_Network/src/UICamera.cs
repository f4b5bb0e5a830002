using UnityEngine;

/// <summary>
/// The camera the interface is drawn with. The interface works in world units of this camera:
/// the view port is the part of the world the screen shows, worked out from the camera itself,
/// so touches turned into world points by the camera land in the same space as node rects.
/// </summary>
[RequireComponent(typeof(Camera))]
[AddComponentMenu("UI/Camera")]
public class UICamera : MonoBehaviour
{
	private static UICamera m_Instance;
	private static int m_RenderCallCount = 0;

	public static UICamera instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = GameObject.FindObjectOfType<UICamera>();
			}
			return m_Instance;
		}
	}

	public static Camera Camera
	{
		get { return instance.GetComponent<Camera>(); }
	}

	/// <summary>
	/// The world rect the screen shows, from the camera's mapping of the two screen corners;
	/// either corner may map to the smaller coordinate, so the rect is built from min and max.
	/// </summary>
	public static Rect viewPort
	{
		get
		{
			Camera camera = Camera;
			Vector2 first = camera.ScreenToWorldPoint(new Vector3(0f, 0f, 0f));
			Vector2 second = camera.ScreenToWorldPoint(new Vector3(GetScreenWidth(), GetScreenHeight(), 0f));
			return Rect.MinMaxRect(Mathf.Min(first.x, second.x), Mathf.Min(first.y, second.y),
				Mathf.Max(first.x, second.x), Mathf.Max(first.y, second.y));
		}
	}

	public static float width
	{
		get { return viewPort.width; }
	}

	public static float height
	{
		get { return viewPort.height; }
	}

	public static float halfWidth
	{
		get { return width * 0.5f; }
	}

	public static float halfHeight
	{
		get { return height * 0.5f; }
	}

	public static float aspect
	{
		get { return width / height; }
	}

	/// <summary>
	/// Screen pixels per interface unit: the keyboard divides native pixel sizes by it to get
	/// interface units, and a pixel perfect sprite draws one texel per screen pixel with it.
	/// </summary>
	public static float pixelSize
	{
		get { return GetScreenHeight() / height; }
	}

	/// <summary>
	/// The atlas scale for the screen: two or more pixels per unit is is2X, one or more is1X,
	/// fewer isHX.
	/// </summary>
	public static UIScaleFactor scaleFactor
	{
		get
		{
			float pixelsPerUnit = pixelSize;
			if (pixelsPerUnit >= 2f)
				return UIScaleFactor.is2X;
			if (pixelsPerUnit >= 1f)
				return UIScaleFactor.is1X;
			return UIScaleFactor.isHX;
		}
	}

	/// <summary>
	/// Frames drawn so far; views that refresh once per frame compare it with their last value.
	/// </summary>
	public static int renderCallCount
	{
		get { return m_RenderCallCount; }
	}

	public static int GetScreenWidth()
	{
		return Screen.width;
	}

	public static int GetScreenHeight()
	{
		return Screen.height;
	}

	/// <summary>
	/// True when the bounds, in world units, overlap the view port.
	/// </summary>
	public static bool IsVisible(Bounds _Bounds)
	{
		Rect view = viewPort;
		Vector3 center = _Bounds.center;
		Vector3 half = _Bounds.size * 0.5f;
		return center.x + half.x >= view.xMin && center.x - half.x <= view.xMax
			&& center.y + half.y >= view.yMin && center.y - half.y <= view.yMax;
	}

	private void Awake()
	{
		m_Instance = this;
	}

	private void LateUpdate()
	{
		++m_RenderCallCount;
	}

	private void OnDestroy()
	{
		if (m_Instance == this)
		{
			m_Instance = null;
		}
	}
}
