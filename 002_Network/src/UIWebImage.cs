/*
 * Shows a styled image with an optional half-transparent background and a loader, both visible
 * until the inner image reports a valid sprite. Create builds these children, then InitRealImage
 * creates or restyles the inner image and runs UpdateState. The inner image's sprite-state event
 * calls UpdateImageView, which reruns UpdateState only when validity flips. While enabled, the
 * node listens to the atlas manager's prepare event and tells the inner image whether it is on
 * screen, recomputing only after a transform or size change.
 */
using UnityEngine;

public class UIWebImage : UINode
{
	public delegate ImageRequest PrefetchImage();

	private bool m_Background;

	private UIReflectType m_ReflectType;

	private UIImage m_BackImage;

	private UILoader m_Loader;

	private UIImage m_RealImage;

	private bool m_IsVisible;

	private bool m_PrevIsVisible;

	private bool m_PrevImageValid;

	/// <summary>
	/// Starts true so the first prepare pass computes on-screen state.
	/// </summary>
	private bool m_HasChanged = true;

	private UIStyle m_Style;

	private UIScaleMode m_ScaleMode;

	public UIStyle ImageRequest
	{
		set
		{
			ChangeImageRequest(value);
		}
	}

	private bool ImageIsValid
	{
		get
		{
			return ExtensionUINode.IsNotNULL(m_RealImage) && m_RealImage.ImageIsValid;
		}
	}

	public UIImage RealImage
	{
		get
		{
			return m_RealImage;
		}
	}

	public UIReflectType ReflectType
	{
		get
		{
			return m_ReflectType;
		}
	}

	public static UIWebImage Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Prefetch, bool _Background = true, bool _Loader = true, UIScaleMode _ScaleMode = UIScaleMode.ScaleToFit, UIReflectType _ReflectType = UIReflectType.None)
	{
		UIWebImage uIWebImage = UITools.CreateObject<UIWebImage>(_Group, _ID);
		uIWebImage.Create(_Rect, _Prefetch, _Background, _Loader, _ScaleMode, _ReflectType);
		return uIWebImage;
	}

	public void Create(Rect _Rect, UIStyle _Style, bool _Background = true, bool _Loader = true, UIScaleMode _ScaleMode = UIScaleMode.ScaleToFit, UIReflectType _ReflectType = UIReflectType.None, RectOffset _Overflow = null)
	{
		base.Create(_Rect);
		// Any size change marks the on-screen state stale for the next prepare pass.
		base.OnChangeSize += delegate
		{
			m_HasChanged = true;
		};
		m_ScaleMode = _ScaleMode;
		m_Style = _Style;
		if (m_Style != null)
		{
			// The given style is changed in place: its normal state takes the scale mode here and
			// the reflect type in InitRealImage.
			m_Style.StateNormal.ScaleMode = _ScaleMode;
		}
		m_ReflectType = _ReflectType;
		if (_Background)
		{
			m_BackImage = CreateImage(this, "back_img", RectInLCS, UIRender.GetStyle("white_pattern"));
			m_BackImage.Color = new Color(0f, 0f, 0f, 0.5f);
		}
		if (_Loader)
		{
			m_Loader = UILoader.Create(this, "loader", RectInLCS);
		}
		InitRealImage(m_Style);
	}

	public void ChangeReflectType(UIReflectType _NewReflectType)
	{
		if (m_ReflectType != _NewReflectType)
		{
			m_ReflectType = _NewReflectType;
			// A new style is built from the current one before InitRealImage writes the new
			// reflect type into it.
			m_Style = new UIStyle(m_Style);
			InitRealImage(m_Style);
		}
	}

	public void ChangeBackgroundColor(Color _Color)
	{
		if (ExtensionUINode.IsNotNULL(m_BackImage))
		{
			m_BackImage.Color = _Color;
		}
	}

	protected override void DoEnable()
	{
		base.DoEnable();
		m_HasChanged = true;
		// Paired with the unsubscribe in DoDisable; setting the flag forces a visibility check on
		// the next prepare.
		AtlasManager.instance.OnPrepare += UpdateSpriteStateState;
	}

	protected override void DoDisable()
	{
		base.DoDisable();
		m_HasChanged = true;
		AtlasManager.instance.OnPrepare -= UpdateSpriteStateState;
	}

	protected override void DoDestroy()
	{
		if (ExtensionUINode.IsNotNULL(m_RealImage))
		{
			// Removes the handler added when InitRealImage first created the image.
			m_RealImage.OnSpriteStateChanged -= UpdateImageView;
		}
		base.DoDestroy();
	}

	private void UpdateSpriteStateState()
	{
		// Skips the camera test unless the transform moved or a size or enable change set
		// m_HasChanged.
		if (!base.transform.hasChanged && !m_HasChanged)
		{
			return;
		}
		if (ExtensionUINode.IsNotNULL(m_RealImage))
		{
			// The inner image's local rect becomes bounds, is moved into world space by its
			// transform, and the camera decides visibility.
			m_RealImage.SpriteOnScreen = UICamera.IsVisible(Utility.TransformBounds(new Bounds(m_RealImage.RectInLCS.center, new Vector2(m_RealImage.RectInLCS.width, m_RealImage.RectInLCS.height)), m_RealImage.transform));
			// Flags reset only when the image exists, so a missing image keeps the check pending.
			m_HasChanged = false;
			base.transform.hasChanged = false;
		}
	}

	private void InitRealImage(UIStyle _Style)
	{
		if (_Style != null)
		{
			_Style.StateNormal.ReflectType = m_ReflectType;
		}
		// Only the first call creates the image and subscribes, so repeated style changes add no
		// duplicate handlers.
		if (ExtensionUINode.IsNULL(m_RealImage))
		{
			m_RealImage = CreateImage(this, "real_image", RectInLCS, _Style);
			m_RealImage.OnSpriteStateChanged += UpdateImageView;
		}
		else
		{
			m_RealImage.Style = _Style;
		}
		UpdateState();
	}

	/// <summary>
	/// Overridable factory used for both the background and the inner image.
	/// </summary>
	protected virtual UIImage CreateImage(UINode _Group, string _ID, Rect _Rect, UIStyle _Style)
	{
		return UIImage.Create(_Group, _ID, _Rect, UIStyleStateType.Normal, false, _Style);
	}

	protected virtual void ChangeImageRequest(UIStyle _Style)
	{
		m_Style = _Style;
		if (m_Style != null)
		{
			m_Style.StateNormal.ScaleMode = m_ScaleMode;
		}
		InitRealImage(m_Style);
	}

	protected virtual void UpdateImageView()
	{
		// Sprite events that leave validity unchanged do nothing; when it flips, coroutines on
		// this node are stopped before the state switches.
		if (!ExtensionUINode.IsNULL(this) && m_PrevImageValid != ImageIsValid)
		{
			StopAllCoroutines();
			UpdateState();
		}
	}

	private void UpdateState()
	{
		// Cached so UpdateImageView can detect a change in validity.
		m_PrevImageValid = ImageIsValid;
		if (!ImageIsValid)
		{
			// The activeSelf checks avoid calling SetActive when the state already matches.
			if (ExtensionUINode.IsNotNULL(m_BackImage) && !m_BackImage.gameObject.activeSelf)
			{
				m_BackImage.gameObject.SetActive(true);
			}
			if (ExtensionUINode.IsNotNULL(m_Loader) && !m_Loader.gameObject.activeSelf)
			{
				m_Loader.gameObject.SetActive(true);
			}
		}
		else
		{
			if (ExtensionUINode.IsNotNULL(m_BackImage) && m_BackImage.gameObject.activeSelf)
			{
				m_BackImage.gameObject.SetActive(false);
			}
			if (ExtensionUINode.IsNotNULL(m_Loader) && m_Loader.gameObject.activeSelf)
			{
				m_Loader.gameObject.SetActive(false);
			}
			// A valid image is drawn with a fully opaque white tint.
			m_RealImage.Color = new Color(1f, 1f, 1f, 1f);
		}
	}

	protected override void UpdateSizes(Rect _Prev, Rect _New)
	{
		base.UpdateSizes(_Prev, _New);
		// All three children track the node's full local rect.
		if (ExtensionUINode.IsNotNULL(m_BackImage))
		{
			m_BackImage.Rect = RectInLCS;
		}
		if (ExtensionUINode.IsNotNULL(m_Loader))
		{
			m_Loader.Rect = RectInLCS;
		}
		if (ExtensionUINode.IsNotNULL(m_RealImage))
		{
			m_RealImage.Rect = RectInLCS;
		}
	}
}
