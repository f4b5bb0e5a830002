/*
 * Connects the game's keyboard abstraction to a native Android keyboard object reached through
 * AndroidJavaClass calls. Instantiate fetches the Java singleton and registers three proxy
 * listeners, which push keyboard-type changes, visible-rect changes and touches back into C#. Show
 * sets up the native edit field with font size, colour, text bytes, padding and a length limit,
 * then places it over the UI node. Update polls the visible screen rect every frame, keeps the
 * native field aligned with the node or shrunk to zero size, and derives the done state from
 * native visibility. Pixel values are divided by UICamera.pixelSize to get UI units, and UI values
 * are multiplied by it on the way back.
 */
using System.Text;
using System;
using UnityEngine;

public class UIAndroidKeyboard : UIKeyboard
{
	/// <summary>
	/// Java class handle, kept for the static getStaticScreenRect call made in Update.
	/// </summary>
	private AndroidJavaClass m_Class;

	/// <summary>
	/// Native singleton, null until Instantiate runs; most members skip their native call while it
	/// is null.
	/// </summary>
	private AndroidJavaObject m_Instance;

	/// <summary>
	/// Last UI-space rectangle sent to moveTextFieldTo.
	/// </summary>
	private Rect m_Rect;

	private UINode m_TextField;

	/// <summary>
	/// Set by the confirm runnable passed to the native show call and cleared on every Show.
	/// </summary>
	private bool m_WasConfirmed;

	/// <summary>
	/// Recomputed each Update as "native view hidden or already confirmed".
	/// </summary>
	private bool m_Done;

	private bool m_IsSoft = true;

	/// <summary>
	/// Visible screen area in UI units, written by both the rect listener and the Update poll; the
	/// Rect property takes its height as the top edge of the keyboard.
	/// </summary>
	private Rect m_ScreenRect = UICamera.viewPort;

	/// <summary>
	/// When false, Update shrinks the native field to zero size every frame.
	/// </summary>
	private bool m_NativeTextFieldAndCursorVisibility = true;

	public override bool IsRecognitionAvailable
	{
		get
		{
			return m_Instance.Call<bool>("isRecognitionAvailable", new object[0]);
		}
	}
	
	public override float TargetKbHeight
	{
		get
		{ 
			// Unlike the base class's fixed 400, the height comes from the computed keyboard Rect.
			return Rect.height; 
		}
	}	
	
	public override bool NativeTextFieldAndCursorVisibility
	{
		set
		{
			m_NativeTextFieldAndCursorVisibility = value;
		}
	}

	private static Action<UIEventType, Vector2, Vector2> bip;

	protected override void Instantiate()
	{
		m_Class = new AndroidJavaClass("com.casino.utils.UIKeyboard");
		m_Instance = m_Class.CallStatic<AndroidJavaObject>("getInstance", new object[0]);
		m_IsSoft = m_Instance.Call<bool>("isSoftwareKeyboard", new object[0]);
		// The Java side calls these proxies, so m_IsSoft and m_ScreenRect can change outside Show
		// and Update.
		m_Instance.Call("setKeyboardChangedListener", new object[1]
			{
				new KeyboardTypeChangedListener(delegate(bool b)
					{
						m_IsSoft = b;
					})
			});
		m_Instance.Call("setKeyboardRectChangedListener", new object[1]
			{
				new RectChangedListener(delegate(Rect r)
					{
						m_ScreenRect = r;
					})
			});
		m_Instance.Call("setTouchEventListener", new object[1]
			{
				new TouchEventListener(delegate(UIEventType t, Vector2 p, Vector2 d)
					{
						// Native touches arrive already converted to UI units and are re-injected
						// into UIRender as Touch-source events.
						UIRender.instance.InjectEvent(new UIEvent
							{
								Type = t,
								Position = p,
								Delta = d,
								SourceType = UIEventSource.Touch
							});
					})
			});
	}

	public override void Show(UINode _TextField, UIKeyboardType _KeyboardType, string _Text, string _PlaceHolder, int _MaxLen)
	{
		Print.LogError("UIAndroidKeyboard.Show() " + UIRender.HotControl + " " + UIRender.FocusControl);
		// base.Show records the owner ID and max length before the native setup runs.
		base.Show(_TextField, _KeyboardType,  _Text,  _PlaceHolder, _MaxLen);
		if (!(m_Instance == null))
		{
			m_TextField = _TextField;
			m_Rect = m_TextField.RectInWCS;
			// Black and 12 are the values used when the text field node is null.
			Color32 color = Color.black;
			float fontSize = 12f;
			if (_TextField.IsNotNULL())
			{
				UITextField uITextField = (UITextField)_TextField;
				color = uITextField.TextStyle.FontColor;
				fontSize = uITextField.TextStyle.FontSize;
				// A zero scale is skipped so the size does not collapse to 0; for example, size 20
				// at scale 0.5 and pixelSize 2 gives 20 × 0.5 × 2 = 20 pixels.
				if (!Mathf.Approximately(0f, _TextField.transform.lossyScale.x))
				{
					fontSize *= _TextField.transform.lossyScale.x;
				}
				
				fontSize *= UICamera.pixelSize;
				Print.LogError("Edit Text Size is " + fontSize + " " +_TextField.transform.lossyScale.x + " " + UICamera.pixelSize);
			}
			Text = _Text;
			// Both flags are reset so a confirmation from an earlier session cannot make Done true
			// for this one.
			m_WasConfirmed = false;
			m_Done = false;
			RectOffset padding = ((UITextField)_TextField).TextStyle.Padding;
			// Padding is scaled like the font; left padding 10 at scale 0.5 and pixelSize 2
			// becomes 10 pixels, with the int cast dropping any fraction.
			float paddingScale = _TextField.transform.lossyScale.x * UICamera.pixelSize;
			// Colour is sent as "#RRGGBB" with alpha dropped, and text is sent as UTF-16 bytes;
			// the runnable marks the session confirmed.
			m_Instance.Call("show", fontSize, (int)_KeyboardType, StringToBytes(_Text ?? string.Empty), "#" + color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2"), new AndroidJavaRunnable(delegate
				{
					m_WasConfirmed = true;
				}), _MaxLen, (int)(padding.left * paddingScale), (int)(padding.top * paddingScale), (int)(padding.right * paddingScale), (int)(padding.bottom * paddingScale));
			// Puts the native field over the node's world rect, converted to pixels.
			m_Instance.Call("moveTextFieldTo", (int)(m_Rect.x * UICamera.pixelSize), (int)(m_Rect.y * UICamera.pixelSize), (int)(m_Rect.width * UICamera.pixelSize), (int)(m_Rect.height * UICamera.pixelSize));
		}
	}

	public override void Hide()
	{
		// base.Hide clears ownership and raises LostFocus before the native view is hidden.
		base.Hide();
		if (m_Instance != null)
		{
			m_Instance.Call("hide");
		}
	}

	public override Rect Rect
	{
		get
		{
			// The keyboard is taken as everything below the visible area; UICamera.height 1000
			// with a visible height of 600 gives a full-width rect at y 600 with height 400.
			float keyboardWidth = UICamera.width;
			float keyboardHeight = UICamera.height - m_ScreenRect.height;
			return new Rect(0f, m_ScreenRect.height, keyboardWidth, keyboardHeight);
		}
	}

	public bool IsHardware
	{
		get
		{
			return !m_IsSoft;
		}
	}

	public override string Text
	{
		get
		{
			string result = string.Empty;
			if (m_Instance != null)
			{
				// Text is read back from the native field on every access, so it reflects what the
				// user has typed.
				result = m_Instance.Call<string>("getText", new object[0]);
			}
			else
			{
				result = string.Empty;
			}
			return result;
		}
		set
		{
			if (m_Instance != null)
			{
				// Encoding.Unicode yields UTF-16 little-endian bytes, and null is sent as an empty
				// array.
				m_Instance.Call("setText", StringToBytes(value ?? string.Empty));
			}
		}
	}

	public override bool Done
	{
		get
		{
			// True once the user has confirmed or the native view has closed.
			return m_Done || m_WasConfirmed;
		}
	}

	public override bool WasCancelled
	{
		get
		{
			// A cancel is a session whose view closed without the confirm runnable firing.
			return m_Done && !m_WasConfirmed;
		}
	}

	private byte[] StringToBytes(string _Text)
	{
		return Encoding.Unicode.GetBytes(_Text);
	}

	private void Update()
	{
		if (!(m_Instance == null))
		{
			// The native rect comes as left/top/right/bottom ints and becomes x/y/width/height in
			// UI units; left 0, top 0, right 1080, bottom 1200 at pixelSize 2 gives 0, 0, 540,
			// 600.
			AndroidJavaObject androidJavaObject = m_Class.CallStatic<AndroidJavaObject>("getStaticScreenRect", new object[0]);
			Rect rect = new Rect((float)androidJavaObject.Get<int>("left"), (float)androidJavaObject.Get<int>("top"), 0f, 0f);
			rect.width = androidJavaObject.Get<int>("right") - rect.x;
			rect.height = androidJavaObject.Get<int>("bottom") - rect.y;
			m_ScreenRect = new Rect(rect.x / UICamera.pixelSize, rect.y / UICamera.pixelSize, rect.width / UICamera.pixelSize, rect.height / UICamera.pixelSize);
			if (!m_NativeTextFieldAndCursorVisibility)
			{
				m_Instance.Call("moveTextFieldTo", 0, 0, 0, 0);
			}
			else if (m_TextField.IsNotNULL())
			{
				Rect rectInWCS = m_TextField.RectInWCS;
				if (m_ScreenRect != rectInWCS)
				{
					// m_Rect follows the node so the native field can track a node that moves.
					m_Rect = rectInWCS;
					m_Instance.Call("moveTextFieldTo", (int)(m_Rect.x * UICamera.pixelSize), (int)(m_Rect.y * UICamera.pixelSize), (int)(m_Rect.width * UICamera.pixelSize), (int)(m_Rect.height * UICamera.pixelSize));
				}
			}
			if (m_Instance != null)
			{
				// Polled every frame, so Done becomes true within a frame after the native view
				// disappears.
				m_Done = (!m_Instance.Call<bool>("getVisibility", new object[0]) || m_WasConfirmed);
			}
		}
	}

	private void OnApplicationPause(bool _Pause)
	{
		// Pausing the app hides the keyboard, which also clears ownership and raises LostFocus.
		if (_Pause)
		{
			Hide();
		}
	}

	private void OnDestroy()
	{
		// Stops the native side's timers when this component is destroyed.
		m_Instance.Call("cancelTimers");
	}

	/// <summary>
	/// Proxy for the Java listener interface; Java invokes touch by method name.
	/// </summary>
	private class TouchEventListener : AndroidJavaProxy
	{
		private Action<UIEventType, Vector2, Vector2> m_Action;

		public TouchEventListener(Action<UIEventType, Vector2, Vector2> _Action)
			: base("com.casino.utils.UIKeyboard$TouchEventListener")
		{
			m_Action = _Action;
		}

		public void touch(int _Type, float _X, float _Y, float _DeltaX, float _DeltaY)
		{
			if (m_Action != null)
			{
				// Positions and deltas arrive in pixels and are divided into UI units before being
				// forwarded.
				m_Action(UIEventTypeFromTouchType((TouchEventType)_Type), new Vector2(_X / UICamera.pixelSize, _Y / UICamera.pixelSize), new Vector2(_DeltaX / UICamera.pixelSize, _DeltaY / UICamera.pixelSize));
			}
		}

		private UIEventType UIEventTypeFromTouchType(TouchEventType _Type)
		{
			// Native code 0 maps to down, 1 to up, and any other value to move.
			if (_Type == TouchEventType.TouchDown)
			{
				return UIEventType.TouchDown;
			}
			if (_Type == TouchEventType.TouchUp)
			{
				return UIEventType.TouchUp;
			}
			return UIEventType.TouchMove;
		}
	}

	/// <summary>
	/// Proxy that reports switches between soft and hardware keyboards.
	/// </summary>
	private class KeyboardTypeChangedListener : AndroidJavaProxy
	{
		private Action<bool> m_OnKeyboardChanged;

		public KeyboardTypeChangedListener(Action<bool> _OnKeyboardChanged)
			: base("com.casino.utils.UIKeyboard$KeyboardTypeChangedListener")
		{
			m_OnKeyboardChanged = _OnKeyboardChanged;
		}

		public void keyboardChanged(bool _IsSoftKeyboard)
		{
			if (m_OnKeyboardChanged != null)
			{
				m_OnKeyboardChanged(_IsSoftKeyboard);
			}
		}
	}

	/// <summary>
	/// Proxy that receives the visible rect in pixels.
	/// </summary>
	private class RectChangedListener : AndroidJavaProxy
	{
		private Action<Rect> m_OnRectChanged;

		public RectChangedListener(Action<Rect> _OnRectChanged)
			: base("com.casino.utils.UIKeyboard$RectChangedListener")
		{
			m_OnRectChanged = _OnRectChanged;
		}

		public void rectChanged(int left, int top, int width, int height)
		{
			if (m_OnRectChanged != null)
			{
				// Converts pixels to UI units before storing them as m_ScreenRect.
				m_OnRectChanged(new Rect(left / UICamera.pixelSize, top / UICamera.pixelSize, width / UICamera.pixelSize, height / UICamera.pixelSize));
			}
		}
	}

	private enum TouchEventType
	{
		TouchDown,
		TouchUp,
		Move
	}
}
