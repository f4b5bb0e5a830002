/*
 * Provides the abstract splash screen with an animated progress value. The concrete type comes
 * from AppConfig.SPLASH_TYPE, and its skin is loaded from Resources under "Skins/" plus SkinPath.
 * All static methods act on the single instance: UpdateProgress sets progress at once,
 * SetProgressRange starts a timed move, and DoUpdate advances that move each frame.
 * DestroyInstance either runs the queued handlers and removes the splash at once, or first
 * animates progress to 1 and then calls itself again from DoUpdate. OnSplashRemoved is raised from
 * DoDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("UI/Windows/Splash")]
public abstract class UISplash : UINode
{	
    private const float REST_TIME = 1.0f;

    #region Singleton.
	public static UISplash instance;
    #endregion
	
	#region Events
	public static event Action OnSplashRemoved;
	#endregion	
		
	#region Privates
    protected float m_Progress = 0.0f;
    protected float m_Speed = 0.0f;
    protected float m_SlowDownRange = 0;
    protected float m_FinalProgress = 0;
    /// <summary>
    /// A negative target means no progress animation is running.
    /// </summary>
    protected float m_TargetProgress = -1;
    private bool m_Finishing = false;
    protected string m_Message = string.Empty;
    /// <summary>
    /// Enumerating a Stack yields the newest handler first, so handlers run in reverse order of
    /// registration.
    /// </summary>
    private Stack<Action> m_Finished = new Stack<Action>();
    
    private UISkin m_Skin = null;    
    private UIText m_Label;
	#endregion

	#region Instance	
	public static UISplash Instantiate()
    {
		return UISplash.Instantiate(string.Empty);
    }

    public static UISplash Instantiate(string _Msg)
	{
		Print.Log("LoginSplash Instantiate");
		if(instance.IsNotNULL())
		{
			// Any existing splash is removed first with the default arguments, so its queued
			// handlers run immediately.
			UISplash.DestroyInstance();
		}

        GameObject go = new GameObject("Processing");
        instance = go.AddComponent(AppConfig.SPLASH_TYPE) as UISplash;
        instance.m_Progress = 0;
		instance.Message = _Msg;
        return instance;
	}
	
	public static void HardRemove()
	{
		if (instance.IsNULL())
		{
			return;
		}
		
		Print.Log("Splash HardRemove");
		DestroyImmediate(instance.gameObject);
	}
	
	public static void DestroyInstance(bool _Finishing = false, Action _Finished = null)
	{
		if (UISplash.instance.IsNULL())
		{
			Print.LogWarning("Trying to remove null Splash");
			return;
		}
		
		Print.Log("Splash Remove"); 	
        
        // Only the first call decides whether to finish with an animation. Later calls while
        // finishing can add handlers but cannot change the mode.
        if (!instance.m_Finishing)
        {        
            instance.m_Finishing = _Finishing;
            instance.m_FinalProgress = 1;
        }

        if (_Finished != null)
        {
            instance.m_Finished.Push(_Finished);
        }
		
        // Immediate path: runs every queued handler, then removes the splash. DoUpdate also takes
        // this path after it clears m_Finishing.
        if (!instance.m_Finishing)
        {
			foreach (var finishHandler in instance.m_Finished)
			{
				finishHandler();
			}
			
            instance.Remove();
        }
        else
        {            
            // Finishing path: animates from the current progress to 1 over one second. DoUpdate
            // then calls DestroyInstance again to finish.
            SetProgressRange(instance.m_FinalProgress, 1.0f);
        }
	}
	
    public static void UpdateProgress(float _Progress)
    {
        if (instance.IsNULL())
        {
            return;
        }
        
        instance.m_Progress = _Progress;
        // A direct set cancels any running animation.
        instance.m_TargetProgress = -1;
    }

	public static void SetProgressRange(float _TargetPhase, float _TargetTime, float _SlowDownRange = -1)
	{
        if (instance.IsNULL())
        {
            return;
        }
        
        instance.m_TargetProgress = _TargetPhase;
        instance.m_SlowDownRange = _SlowDownRange;
		// Picks a constant speed that reaches the target in _TargetTime seconds. For example, 0.2
		// → 0.8 over 3 s gives 0.2 per second. A time of zero or less gives speed 0.
		instance.m_Speed = _TargetTime <= 0 ? 0 : Mathf.Abs(_TargetPhase - instance.m_Progress) / _TargetTime;
	}
	#endregion

    protected UISkin Skin 
    {
        get 
        {
            // The skin is loaded lazily on first use.
            return m_Skin ?? LoadSkin(); 
        }
    }
    protected abstract string SkinPath
    {
        get;
    }
    
    protected string MarkLabel 
    {
        get
        {
            return AppConfig.COMPANY_NAME;
        }
    }
    
    public string Message
    {
        get
        {
            return m_Message;
        }
            
        set
        {
            m_Message = value;
            if (m_Label.IsNotNULL())
            {
                UIStyle style = Skin.GetStyle("splash_label");
                Vector2 labelSize = style.CalcSize(m_Message, 0, true);
                
                // Keeps the label anchored bottom-right, 20 px from the right and 10 px from the
                // bottom, sized to the new text.
                m_Label.Rect = new Rect(RectInLCS.width - 20 - labelSize.x, RectInLCS.height - 10 - labelSize.y, labelSize.x, labelSize.y);
                m_Label.Text = m_Message;
            }
        }
    }

    public override UIEventType SupportEvents
    {
        get
        {
            return base.SupportEvents | UIEventType.Input | UIEventType.TwoFingerTap | UIEventType.TwoFingerSwipe | UIEventType.Scroll;
        }
    }

    #region method
    private void Update()
    {
		DoUpdate();
    }
	
	protected virtual void DoUpdate()
	{
		if (m_TargetProgress >= 0)
		{
			float dir = m_TargetProgress - m_Progress;
			float speed = Mathf.Sign(dir) * m_Speed;

			if (m_SlowDownRange > 0 && Mathf.Abs(dir) < m_SlowDownRange)
			{
				// Inside the slow-down range, speed scales linearly with the remaining distance.
				// For example, range 0.1 with 0.05 left runs at half speed.
				speed = Mathf.Sign(dir) * Mathf.Lerp(0, m_Speed, Mathf.Abs(dir) / m_SlowDownRange);
			}

			// Clamps at the target in the direction of travel so the step never overshoots. Moving
			// up clamps to [0, target], and moving down clamps to [target, 1].
			m_Progress = Mathf.Clamp(m_Progress + speed * Time.deltaTime, dir < 0 ? m_TargetProgress : 0, dir > 0 ? m_TargetProgress : 1);               
			if (m_Progress == m_TargetProgress || m_Finishing && m_Progress == m_FinalProgress)
			{
				m_TargetProgress = -1;
				
				if (m_Finishing)
				{
					m_Finishing = false;
					// m_Finishing is cleared first, so this call takes the immediate path:
					// handlers run and the splash is removed.
					UISplash.DestroyInstance();
				}
			}
		}
	}

	protected override void DoAwake()
    {
		base.DoAwake();

		DontDestroyOnLoad(this);		
        ResetHotControlAndFocusControl();

        UIRender.RegisterGroup(this, UICamera.viewPort, UIPriority.Splash);       
        CreateView();
    }
    
    protected override void DoDestroy()
    {
        base.DoDestroy();

        m_Skin = null;
        UIRender.UnregisterGroup(this);

		if (OnSplashRemoved != null)
		{
			OnSplashRemoved();
		}
    }
    
    public override void OnProcessEvent(UIEvent _Event)
    {
        if (_Event.Type == UIEventType.Input ||
            _Event.Type == UIEventType.TwoFingerTap ||
            _Event.Type == UIEventType.TwoFingerSwipe ||
            _Event.Type == UIEventType.Scroll)
        {
            // Input is consumed before the base handler runs, so nothing beneath the splash
            // receives it.
            UseEvent(_Event);
        }
		base.OnProcessEvent(_Event);
    }
    #endregion    
    
    protected virtual void CreateView()
    {
        UIStyle style = Skin.GetStyle("splash_label");
        Vector2 labelSize = style.CalcSize(m_Message, 0, true);
        m_Label = UIText.Create(this, "splash_label", new Rect(RectInLCS.width - 20 - labelSize.x, RectInLCS.height - 10 - labelSize.y, labelSize.x, labelSize.y), m_Message, style);

        UIStyle texstyle = Skin.GetStyle("splash_company");
        // The company image is optional; when present it sits bottom-left with a 10 px margin.
        if (texstyle != null)
        {
            UIImage.Create(this, "company", new Rect(10, RectInLCS.height - texstyle.SpriteSize.height - 10, 
				texstyle.SpriteSize.width, texstyle.SpriteSize.height), texstyle);
        }
    }
    
    protected virtual UISkin LoadSkin()
    {
        if (m_Skin == null)
        {
            m_Skin = Resources.Load("Skins/" + SkinPath, typeof(UISkin)) as UISkin;
        }

        if (m_Skin != null)
        {
			// Validation runs on every call that finds a skin, including calls after the first
			// load.
			UIRender.ValidateSkin(m_Skin);
		}
        return m_Skin;
    }
}
