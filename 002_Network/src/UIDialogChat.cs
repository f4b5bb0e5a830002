/*
 * Keeps at most one chat dialog per table, keyed by the session's table ID, and reuses a live one
 * on later calls. Instantiate builds a new dialog through the observer factory and calls Create,
 * which builds the inner UIChat. It then either enables the dialog (registers it with
 * DialogManager, sets the default text, shows it) or disables it when only pre-initializing. The
 * dialog listens for multiview changes from awake to destroy and disables itself when the reported
 * slot is not its table's slot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("UI/Dialogs/Chat")]
public class UIDialogChat : UIDialog 
{

	/// <summary>
	/// Shared by every chat dialog; an entry for a destroyed dialog stays until OnRemove fires or
	/// Instantiate finds it null.
	/// </summary>
	static Dictionary<ulong, UIDialogChat> m_Instances = new Dictionary<ulong, UIDialogChat>();
    private Table m_Table;

	public event System.Action ChatClosed;
	public event System.Action ChatOpened;
    private UIChat m_Chat;
	
	public static UIDialogChat Instantiate(Table _Table, string _TextDefault = null, bool _IsOnlyInitializing = false)
	{
		ulong TableID = _Table.Session.Table.ID;
		UIDialogChat Dialog;
		// A destroyed cached dialog is dropped and rebuilt; a live one is re-enabled, or returned
		// untouched when _IsOnlyInitializing is set.
		if (m_Instances.TryGetValue(TableID, out Dialog))
		{
			if (Dialog.IsNULL())
				m_Instances.Remove(TableID);
			else
			{
				if (!_IsOnlyInitializing)
					Dialog.Enable(_TextDefault);
				return Dialog;
			}
		}
		Dialog = UINodeObserver.Create<UIDialogChat>(_Table, "Chat");
		Dialog.OnRemove += (UINode _Node) => m_Instances.Remove(TableID);
		// Create must run before Enable or Disable, because SetText and Show use the UIChat it
		// builds.
		Dialog.Create(GeneralRect, _Table);
		if (_IsOnlyInitializing)
			Dialog.Disable();
		else
			Dialog.Enable(_TextDefault);
		m_Instances.Add(TableID, Dialog);
		return Dialog;
	}
    
    public void Create(Rect _Rect, Table _Table)
    {
        base.Create (_Rect);

        m_Table = _Table;

        // The chat's close callback disables rather than hides, which also removes the dialog from
        // DialogManager; the last argument is true only for HD blackjack.
        m_Chat = UIChat.Create(this, "chat_content", RectInLCS, _Table, 0, null, null, delegate()
        {
            Disable();
        }, (AppConfig.GAME_ID == GameID.BLACKJACK && AppConfig.IS_HD));
    }

	public void SetText(string _Text)
	{
		if (m_Chat.IsNotNULL())
		{
			m_Chat.SetText(_Text);
		}
	}

	public override UIEventType SupportEvents { get { return base.SupportEvents | UIEventType.Input | UIEventType.TwoFingerTap | UIEventType.TwoFingerSwipe | UIEventType.Scroll; } }
	
	public override void OnProcessEvent(UIEvent _Event)
	{
		base.OnProcessEvent(_Event);
		// Marks the four event types declared in SupportEvents as used after base handling.
		if (_Event.Type == UIEventType.Input || _Event.Type == UIEventType.TwoFingerTap || _Event.Type == UIEventType.TwoFingerSwipe || _Event.Type == UIEventType.Scroll)
			UseEvent(_Event);
	}

	protected override void DoAwake()
	{
		base.DoAwake();
		// Paired with UnregisterGroup and the unsubscribe in DoDestroy.
		UIRender.RegisterGroup(this, UICamera.viewPort, UIPriority.Chat);
		MultiviewManager.instance.OnMultiviewChanged += OnMultiviewChanged;
	} // DoAwake

	protected override void DoDestroy()
	{
		base.DoDestroy();
		UIRender.UnregisterGroup(this);
		if (MultiviewManager.instance.IsNotNULL())
			MultiviewManager.instance.OnMultiviewChanged -= OnMultiviewChanged;
	} // DoDestroy
	
	#region GENERAL

	/// <summary>
	/// Only HD blackjack uses the control bar's open-chat rect; every other case uses the full
	/// viewport.
	/// </summary>
	private static Rect GeneralRect
	{
		get
		{
			switch (AppConfig.GAME_ID)
			{
			case GameID.ROULETTE:
				return UICamera.viewPort;
			case GameID.BLACKJACK:
				if(AppConfig.IS_HD)
					return GUIBlackjackControlBarAnimatorHD.OpenChatRect;
				return UICamera.viewPort;
			}
			return UICamera.viewPort;
		}
	}
	public override string ID { get { return "Chat"; } }

	#endregion // GENERAL
	
	#region SHOWHIDE
	
	/// <summary>
	/// Raises ChatClosed at once, but the object is deactivated only after the 0.2 s coroutine
	/// delay.
	/// </summary>
	public override void Hide()
	{
		StartCoroutine(Hide(0.2f));
		
		if (ChatClosed != null)
			ChatClosed();
	}
	public override void Show()
	{
		if (this.IsNotNULL())
			gameObject.SetActive(true);
		
		if (m_Chat.IsNotNULL())
			m_Chat.BeginChating();
		
		if (ChatOpened != null)
			ChatOpened();
	}
	
	private void Enable(string _TextDefault)
	{
		if (this.IsNULL())
		{
			Print.LogError("Can't enable, this is null");
			return;
		}
		DialogManager.instance.Add(this);
		
		SetText(_TextDefault);
		
		Show();
	}

	/// <summary>
	/// Unlike Hide, deactivates immediately and also leaves DialogManager.
	/// </summary>
	private void Disable()
	{
		if (this.IsNULL())
		{
			Print.LogError("Can't disable, this is null");
			return;
		}
		if (DialogManager.instance != null)
			DialogManager.instance.Remove(this);
		gameObject.SetActive(false);
		
		if (ChatClosed != null)
			ChatClosed();
	}
	
	private IEnumerator Hide(float _delay)
	{
		yield return new WaitForSeconds(_delay);
		
		// Rechecked after the wait because the object may be destroyed during the delay.
		if (this.IsNotNULL())
			gameObject.SetActive (false);
	}
	#endregion // SHOWHIDE

	private void OnMultiviewChanged(MultiviewSlot _Slot)
	{
		if (m_Table.IsNotNULL() && m_Table.Slot != _Slot)
			Disable();
	}

} // class UIDialogChat
