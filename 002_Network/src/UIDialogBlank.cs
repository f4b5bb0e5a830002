/*
 * Keeps one full-screen black overlay at Processing priority that survives scene loads and closes
 * on the first touch release. Its stored callback runs when the overlay is destroyed, whether by
 * touch or by DestroyInstance.
 */
using System;
using UnityEngine;

[AddComponentMenu("UI/Windows/BlankDialog")]
public class UIDialogBlank : UINode
{
	private static UIDialogBlank m_Instance;

	private Action m_Callback;

	public static void Instantiate(Action _Callback)
	{
		// Calling again while an overlay exists reuses it and only replaces the callback, so only
		// the latest callback fires on close.
		if (m_Instance.IsNULL())
		{
			m_Instance = Utility.CreateObject<UIDialogBlank>(null, "BlankDialog");
		}
		m_Instance.m_Callback = _Callback;
	}

	public static void DestroyInstance()
	{
		if (m_Instance.IsNotNULL())
		{
			m_Instance.Remove(-1f);
		}
	}

	protected override void DoAwake()
	{
		base.DoAwake();
		UIRender.RegisterGroup(this, UICamera.viewPort, UIPriority.Processing);
		UnityEngine.Object.DontDestroyOnLoad(this);
		// Clears any control that held input before the overlay appeared, so input does not stay
		// with the widgets underneath.
		ResetHotControlAndFocusControl();
		UIBlackScreen.Create(this, "background", UICamera.viewPort);
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();
		UIRender.UnregisterGroup(this);
		// Releases hot control before the callback runs, so the callback starts with no control
		// holding input.
		UIRender.HotControl = 0;
		if (m_Callback != null)
		{
			m_Callback();
		}
	}

	public override UIEventType SupportEvents
	{
		get
		{
			return base.SupportEvents | UIEventType.Input | UIEventType.TwoFingerTap | UIEventType.TwoFingerSwipe | UIEventType.Scroll | UIEventType.TouchUp;
		}
	}

	public override void OnProcessEvent(UIEvent _Event)
	{
		base.OnProcessEvent(_Event);
		// Any touch release removes the overlay.
		if (_Event.Type == UIEventType.TouchUp)
		{
			Remove(-1f);
		}
		// Every listed event type is passed to UseEvent, including the TouchUp that just scheduled
		// removal.
		if (_Event.Type == UIEventType.Input || _Event.Type == UIEventType.TwoFingerTap || _Event.Type == UIEventType.TwoFingerSwipe || _Event.Type == UIEventType.Scroll || _Event.Type == UIEventType.TouchUp)
		{
			UseEvent(_Event);
		}
	}
}
