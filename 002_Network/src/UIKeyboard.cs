/*
 * Abstract base for the on-screen keyboard that tracks which focus ID owns the keyboard and raises
 * LostFocus on Hide. The static constructor creates a GameObject holding a UIAndroidKeyboard, and
 * that component's Awake sets Instance and runs the platform Instantiate. Show records the owner
 * and length limit and stops speech recognition when it is available; the derived Show calls it
 * before its native work.
 */
using System;
using UnityEngine;

public abstract class UIKeyboard : MonoBehaviour
{
	public virtual float TargetKbHeight
	{ 
		get
		{ 
			return 400.0f;
		}
	}

	public abstract Rect Rect { get; }

	public abstract string Text { get; set; }

	public abstract bool Done { get; }

	public abstract bool WasCancelled { get; }

	public abstract bool IsRecognitionAvailable { get; }

	public abstract bool NativeTextFieldAndCursorVisibility { set; }

	private int OwnerID { get; set; }

	private int LastOwnerId { get; set; }

	protected int MaxLen { get; set; }

	public event Action LostFocus;

	public static UIKeyboard Instance { get; private set; }

	private void Awake()
	{
		UIKeyboard.Instance = this;
		UIKeyboard.Instance.Instantiate();
	}

	public bool NodeIsOwnerOrKbOrphan(int _FocusControllerID)
	{
		// Owner ID 0 means no node owns the keyboard, so any caller then passes.
		return OwnerID == _FocusControllerID || OwnerID == 0;
	}

	public bool NodeIsLasOwner(int _FocusControllerID)
	{
		// LastOwnerId is kept through Hide, unlike OwnerID.
		return LastOwnerId == _FocusControllerID;
	}

	public virtual void Show(UINode _TextField, UIKeyboardType _KeyboardType, string _Text, string _PlaceHolder, int _MaxLen)
	{
		// A null text field leaves the keyboard ownerless.
		OwnerID = ((!_TextField.IsNULL()) ? _TextField.ControlFocusID : 0);
		LastOwnerId = OwnerID;
		MaxLen = _MaxLen;
		// Every Show restores native field visibility.
		NativeTextFieldAndCursorVisibility = true;
		if (IsRecognitionAvailable)
		{
			SpeechKit.stop();
		}
	}

	public virtual void Hide()
	{
		OwnerID = 0;
		if (this.LostFocus != null)
		{
			this.LostFocus();
		}
	}

	protected TouchScreenKeyboardType ToTouchScreenKeyboardType(UIKeyboardType _Type)
	{
		switch (_Type)
		{
		case UIKeyboardType.Email:
			return TouchScreenKeyboardType.EmailAddress;
		case UIKeyboardType.Password:
			// Password maps to ASCIICapable; every type other than Email and Password gets
			// Default.
			return TouchScreenKeyboardType.ASCIICapable;
		default:
			return TouchScreenKeyboardType.Default;
		}
	}

	protected abstract void Instantiate();

	/// <summary>
	/// Runs once, before the first use of UIKeyboard, so reading Instance first creates the
	/// keyboard object.
	/// </summary>
	static UIKeyboard()
	{
		GameObject gameObject = new GameObject("UIKeyboard");
		gameObject.AddComponent<UIAndroidKeyboard>();
	}
}
