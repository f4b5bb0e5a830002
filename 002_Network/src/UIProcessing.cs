/*
 * Runs one shared blocking overlay: a black screen with a loader, registered at processing
 * priority, kept across scene loads, and swallowing touch and scroll input. Instantiate creates
 * the overlay if needed and pushes a message onto a stack. DestroyInstance pops one message and
 * removes the overlay only when the stack is empty, so calls must be paired one-to-one.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Collections;

[AddComponentMenu("UI/Windows/Processing")]
public class UIProcessing : UINode
{
	private UILoader m_Loader;

	private Stack<string> m_MsgList = new Stack<string>();
	public static UIProcessing instance;

	#region Instance
	public static UIProcessing Instantiate()
	{
		return UIProcessing.Instantiate(string.Empty);
	}

	public static UIProcessing Instantiate(string _Message)
	{
		Print.Log("UIProcessing::Instantiate");
		// An existing overlay is reused; only its message stack grows.
		if (instance.IsNULL())
		{
			instance = Utility.CreateObject<UIProcessing>(null, "Processing");
		}
		
		instance.PushMsg(_Message);
		return instance;
	}

	public static void DestroyInstance()
	{
		Print.Log("UIProcessing::Remove");
		// A null instance only logs a warning here; the removal below is skipped.
		if (instance.IsNULL())
		{
			Print.LogWarning("Trying to remove null UIProcessing");
		}
		
		if (instance.IsNotNULL())
		{
			instance.PopMsg();
			// The overlay stays up while any other caller still has a message pushed.
			if (instance.m_MsgList.Count == 0)
			{
				instance.Remove();
			}
		}
	}
	#endregion

	#region Inherit
	protected override void DoAwake()
	{
		base.DoAwake();

		UIRender.RegisterGroup(this, UICamera.viewPort, UIPriority.Processing);
		DontDestroyOnLoad(this);
		ResetHotControlAndFocusControl();

      	CreateView();       
	}

    protected override void DoDestroy()
    {
        base.DoDestroy();

        UIRender.UnregisterGroup(this);
		// Clears the hot control so no control stays captured after the overlay is gone.
		UIRender.HotControl = 0;
    }

    public override UIEventType SupportEvents
    {
        get
        {
            return base.SupportEvents | UIEventType.Input | UIEventType.TwoFingerTap | UIEventType.TwoFingerSwipe | UIEventType.Scroll;
        }
    }

    public override void OnProcessEvent(UIEvent _Event)
    {
		base.OnProcessEvent(_Event);

        // These are the extra event types added in SupportEvents. Consuming them stops them
        // reaching anything beneath the overlay.
        if (_Event.Type == UIEventType.Input ||
            _Event.Type == UIEventType.TwoFingerTap ||
            _Event.Type == UIEventType.TwoFingerSwipe ||
            _Event.Type == UIEventType.Scroll)
        {
            UseEvent(_Event);
        }
    }
	#endregion

	private void CreateView()
    {
        UIBlackScreen.Create(this, "background", RectInLCS);
        m_Loader = UILoader.Create(this, "loader", RectInLCS, string.Empty, null, null);
    }
  
	private void PushMsg(string _Message)
	{
		m_MsgList.Push(_Message);
		if (m_Loader.IsNotNULL())
		{
			m_Loader.Text = _Message;
		}
	}

	private void PopMsg()
	{
		if (!IsEmpty)
		{
			// Pops the top message and shows the string that was popped.
			m_Loader.Text = m_MsgList.Pop();			
		}
		else
		{
			m_Loader.Text = string.Empty;
		}
	}
}
