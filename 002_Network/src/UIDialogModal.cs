/*
 * A modal dialog that other UI code creates through the Instantiate overloads, which all lead into
 * the Rect-and-flags version. That version removes any open dialog with the same ID through
 * DialogManager, creates the node under a holder, stores its settings and builds the view. Two
 * kinds of state drive how it looks: a Smoother phase and a separate alpha fade on the dialog's
 * colour. The phase slides the content in by the camera height and fades the black background.
 * Removal and disabling first fade the alpha to zero and then act at once. The event handler
 * closes the dialog on Escape, a tap outside the content, or a two-finger gesture when there is no
 * background. An optional resolver can remove the dialog after a delay once it is fully shown.
 */
using System;
using UnityEngine;

[AddComponentMenu("UI/Dialogs/Modal")]
public class UIDialogModal : UIDialog, IServerEventView
{
    /// <summary>
    /// Bit flags combined with OR; the defaults are Recenter | CreateBackground (0x06), and
    /// Instantiate adds CanClose to make 0x07.
    /// </summary>
    [Flags]
    public enum PropertyFlag : byte
    {
        CanClose = 0x01,
        Recenter = 0x02,
        CreateBackground = 0x04
    }

    const PropertyFlag DEFAULT_PROPERTY_FLAGS = PropertyFlag.Recenter | PropertyFlag.CreateBackground;
    public const PropertyFlag NULL_PROPERTY_FLAGS = default(PropertyFlag);

    private const float FADE_ANIMATION_TIME = 0.3f;
    private const float AUTOHIDE_DIALOG_TIME = 3f;

    private string m_ID;
    private Rect m_Rect = default(Rect);
    private PropertyFlag m_PropFlags = default(PropertyFlag);

    /// <summary>
    /// Set the first time the phase is fully shown and never cleared; auto-hide waits for it.
    /// </summary>
    private bool m_Shown = false;
    private Action m_Return = null;
    private Action m_Show = null;
    /// <summary>
    /// True while the fade is heading to 0; OnProcessEvent then swallows every event except
    /// TouchUp.
    /// </summary>
    private bool m_Closing;

    private System.Collections.IEnumerator m_Process = null;

    private Smoother m_Phase = null;

    private UIPriority m_Priority = UIPriority.Dialog;

    private BehaviourType m_Behaviour;
    private UINode m_Content = null;
    private UINode m_Screen = null;
    private UIAttributeColor m_Color;
    private Func<bool> m_CanAutoHideResolver;
    private float m_AutoHideTime;
    /// <summary>
    /// Last result of the auto-hide resolver; null means it has not been checked since the dialog
    /// was last hidden.
    /// </summary>
    private bool? m_PreviousAutoHide;

    public static string DEFAULT_ID
    {
        get { return string.Empty; }
    }

    public static UISize DEFAULT_SIZE
    {
        // For example, a 600-unit-high camera gives a height of min(580, 540) = 540.
        get { return new UISize(UICamera.width - 40f, Mathf.Min(580f, UICamera.height - 60f)); }
    }


    public static UIDialogModal Instantiate(string _ID, CreateContentMethod _CreateContent, bool _CanClose = true, BehaviourType _BehaviourType = BehaviourType.HideIfHidden,
            Func<bool> _CanAutoHideResolver = null, float _AutoHideSeconds = AUTOHIDE_DIALOG_TIME)
    {
        return Instantiate(_ID, Account.instance.DialogHolder, DEFAULT_SIZE, _CreateContent, _CanClose, null, UIPriority.Dialog, null, 
            _BehaviourType, _CanAutoHideResolver, _AutoHideSeconds);
    }

    public static UIDialogModal Instantiate(string _ID, Rect _Rect, CreateContentMethod _CreateContent, PropertyFlag _PropFlags, BehaviourType _BehaviourType = BehaviourType.HideIfHidden,
        UIPriority _Priority = UIPriority.Dialog,
        Func<bool> _CanAutoHideResolver = null, float _AutoHideSeconds = AUTOHIDE_DIALOG_TIME)
    {
        return Instantiate(_ID, Account.instance.DialogHolder, _Rect, _CreateContent, _PropFlags, null, _Priority, null, 
            _BehaviourType, _CanAutoHideResolver, _AutoHideSeconds);
    }

    public static UIDialogModal Instantiate(string _ID, UISize _DefSize, CreateContentMethod _CreateContent, bool _CanClose = true, Action _Return = null, UIPriority _Priority = UIPriority.Dialog,
            BehaviourType _BehaviourType = BehaviourType.HideIfHidden,
            Func<bool> _CanAutoHideResolver = null, float _AutoHideSeconds = AUTOHIDE_DIALOG_TIME)
    {
        return Instantiate(_ID, Account.instance.DialogHolder, _DefSize, _CreateContent, _CanClose, _Return, _Priority, null, 
            _BehaviourType, _CanAutoHideResolver, _AutoHideSeconds);
    }


    public static UIDialogModal Instantiate(string _ID, UINodeObserver _Holder, CreateContentMethod _CreateContent, bool _CanClose = true, Action _Return = null, BehaviourType _BehaviourType = BehaviourType.HideIfHidden,
        Func<bool> _CanAutoHideResolver = null, float _AutoHideSeconds = AUTOHIDE_DIALOG_TIME)
    {
        return Instantiate(_ID, _Holder, DEFAULT_SIZE, _CreateContent, _CanClose, _Return, UIPriority.Dialog, null, 
            _BehaviourType, _CanAutoHideResolver, _AutoHideSeconds);
    }

    public static UIDialogModal Instantiate(string _ID, UINodeObserver _Holder, UISize _DefSize, CreateContentMethod _CreateContent, bool _CanClose = true, Action _Return = null, UIPriority _Priority = UIPriority.Dialog, Action _ShowAction = null, BehaviourType _BehaviourType = BehaviourType.HideIfHidden,
        Func<bool> _CanAutoHideResolver = null, float _AutoHideSeconds = AUTOHIDE_DIALOG_TIME)
    {
        // Default flags always ask for recentering and a background; only CanClose depends on the
        // argument.
        PropertyFlag flags = DEFAULT_PROPERTY_FLAGS;

        if (_CanClose)
            flags |= PropertyFlag.CanClose;

        Rect rect = new Rect(0f, 0f, _DefSize.width, _DefSize.height);
        return Instantiate(_ID, _Holder, rect, _CreateContent, flags, _Return, _Priority, _ShowAction, _BehaviourType,
                _CanAutoHideResolver, _AutoHideSeconds);
    }

    public static UIDialogModal Instantiate(string _ID, UINodeObserver _Holder, Rect _Rect, CreateContentMethod _CreateContent, PropertyFlag _PropFlags, Action _Return = null, UIPriority _Priority = UIPriority.Dialog,
            Action _ShowAction = null, BehaviourType _BehaviourType = BehaviourType.HideIfHidden,
            Func<bool> _CanAutoHideResolver = null, float _AutoHideSeconds = AUTOHIDE_DIALOG_TIME)
    {
        // A new dialog replaces any open one with the same ID.
        DialogManager.instance.RemoveAt(_ID);

        UIDialogModal dialog = UINodeObserver.Create<UIDialogModal>(_Holder, _ID);

        dialog.m_ID = _ID;
        dialog.m_Rect = _Rect;
        dialog.m_PropFlags = _PropFlags;
        dialog.m_Return = _Return;
        dialog.Priority = _Priority;
        dialog.m_Show = _ShowAction;
        dialog.m_Behaviour = _BehaviourType;
        dialog.TouchOffset = new RectOffs(-10000f, 10000f, -10000f, 10000f);

        dialog.m_CanAutoHideResolver = _CanAutoHideResolver;
        dialog.m_AutoHideTime = _AutoHideSeconds;
        // CreateView reads m_Rect, m_PropFlags, m_Behaviour and the auto-hide settings, so these
        // must all be assigned first.
        dialog.CreateView(_CreateContent);

        return dialog;
    }

    private UIPriority Priority
    {
        set
        {
            // When the priority changes, the render group is registered again under the new value.
            if (m_Priority == value)
                return;

            UIRender.UnregisterGroup(this);

            m_Priority = value;

            UIRender.RegisterGroup(this, UICamera.viewPort, Priority);
        }
        get { return m_Priority; }
    }

    //============================================================================================================

    public override string ID
    {
        get { return m_ID; }
    }

    public Action Return
    {
        get { return m_Return; }
        set { m_Return = value; }
    }

    public event Action OnHide;
    public event Action OnShow;

    public bool IsVisible
    {
        get
        {
            // With no Smoother yet, the dialog counts as visible.
            float phase = m_Phase != null ? m_Phase.Evaluate(0f, 1f) : 1f;
            return phase > 0f;
        }
    }

    public Rect DialogRect
    {
        get { return m_Rect; }
        set
        {
            m_Rect = value;
            Update();
        }
    }

    public UINode Background
    {
        get { return m_Screen; }
    }

    /// <summary>
    /// Unity calls this every frame; the DialogRect setter and CreateView also call it to apply
    /// layout at once. It advances the phase, fires the first-shown callback, positions the content
    /// and background, and polls auto-hide.
    /// </summary>
    private void Update()
    {
        m_Phase.Update();
        CheckIsBecameVisible();

        if (m_Content.IsNotNULL())
        {
            // As the phase rises, the content's y offset shrinks from the full camera height to 0,
            // so a hidden dialog sits one screen away from m_Rect.
            m_Content.Rect = new Rect(
                m_Rect.x,
                m_Rect.y - m_Phase.Evaluate(UICamera.height, 0f),
                m_Rect.width,
                m_Rect.height);
        }

        if (m_Screen.IsNotNULL())
        {
            float phase = m_Phase.Evaluate(0f, 1f);
            m_Screen.Color = new Color(1f, 1f, 1f, phase);
            // The background is deactivated once fully hidden, rather than drawn at zero alpha.
            m_Screen.gameObject.SetActive(phase > 0f);
        }

        TryAutoHide();
    }

    public override void Hide()
    {
        if (m_Phase == null)
            return;

        // DialogManager can refuse the hide for this behaviour type, in which case nothing changes
        // and OnHide does not fire.
        if (!DialogManager.instance.ResolveForHide(m_Behaviour))
            return;

        bool lc = m_Phase.Enable;
        m_Phase.Enable = false;
        
        // OnHidden runs only on a change from shown to hidden, but OnHide fires on every accepted
        // call, even if the dialog was already hidden.
        if (lc && gameObject.activeSelf)
            OnHidden();

        if (OnHide != null)
            OnHide();
    }
    
    public override void Show()
    {
        if (m_Phase == null)
            return;
        
        bool lc = m_Phase.Enable;
        m_Phase.Enable = true;

        // Mirrors Hide, except that DialogManager is not asked for permission.
        if (!lc && gameObject.activeSelf)
            OnShown();

        if (OnShow != null)
            OnShow();
    }

    public void Remove(bool _Immediate = false)
    {
        if (this.IsNULL()) { return; }

        if (_Immediate)
        {
            // Without the immediate flag, the alpha fades to 0 over 0.3 s and this method then
            // calls itself with true.
            base.Remove(-1);
        }
        else
        {
            FadeTo(0f, () =>
            {
                this.Remove(true);
            });
        }
    }

    public void Enable()
    {
        if (this.IsNULL())
        {
            Print.LogError("Can't enable, this is null");
            return;
        }
        gameObject.SetActive(true);
    }

    public void Disable(bool _Immediate = false)
    {
        if (this.IsNULL())
        {
            Print.LogError("Can't disable, this is null");
            return;
        }
        if (_Immediate)
        {
            gameObject.SetActive(false);
        }
        else
        {
            // Fades out first, then deactivates the GameObject through the immediate path.
            FadeTo(0f, () =>
            {
                this.Disable(true);
            });
        }
    }

    protected override void DoEnable()
    {
        base.DoEnable();

        DialogManager.instance.Add(this);

        // m_Phase is null only before CreateView has run, so this branch covers re-enabling an
        // existing dialog. It restarts the phase from DialogManager's start state and fades in
        // again.
        if (m_Phase != null)
        {
            m_Phase = new Smoother(3f, DialogManager.instance.ResolveForStart(m_Behaviour));

            // тайминг сделан с расчета что анимация показа вывала еще один Update
            if (m_Phase.Enable)
                OnShown();
            else
                OnHidden();
            
            FadeTo(1f, null);
            Update();
        }

        // Registration happens on every enable and is undone in DoDisable, so the dialog is drawn
        // only while it is enabled.
        UIRender.RegisterGroup(this, UICamera.viewPort, Priority);
    }

    protected override void DoDisable()
    {
        base.DoDisable();

        OnHidden();

        UIRender.UnregisterGroup(this);

        if (DialogManager.instance != null)
            DialogManager.instance.Remove(this);
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();

        // The Return callback runs when the dialog is destroyed, whether it was removed with a
        // fade or at once.
        if (m_Return != null)
            m_Return();
    }

    public override UIEventType SupportEvents
    {
        get { return base.SupportEvents | UIEventType.TwoFingerTap | UIEventType.TwoFingerSwipe | UIEventType.Input | UIEventType.Scroll | UIEventType.TouchDown | UIEventType.TouchUp; }
    }

    public override void OnProcessEvent(UIEvent _Event)
    {
        // TouchUp still gets through while hidden or closing, so a press that began earlier can
        // release HotControl.
        if (!IsVisible && _Event.Type != UIEventType.TouchUp)
        {
            return;
        }

        if (m_Closing && _Event.Type != UIEventType.TouchUp)
        {
            UseEvent(_Event);
            return;
        }

        base.OnProcessEvent(_Event);

        bool canClose = (m_PropFlags & PropertyFlag.CanClose) != 0;

        if (_Event.ClearType == UIEventType.TwoFingerTap || _Event.ClearType == UIEventType.TwoFingerSwipe)
        {
            // With a background, two-finger gestures are swallowed so they do not reach what lies
            // behind; without one, they close the dialog if closing is allowed.
            if ((m_PropFlags & PropertyFlag.CreateBackground) != 0)
                UseEvent(_Event);
            else if (canClose)
                Remove();
            return;
        }
        else if (_Event.ClearType == UIEventType.TouchDown)
        {
            // Taking HotControl on touch down means a later TouchUp closes the dialog only if the
            // press also began on it.
            UIRender.HotControl = UniqueID;
            UseEvent(_Event);
        }
        else if (_Event.Type == UIEventType.TouchUp)
        {
            if (UIRender.HotControl == UniqueID)
            {
                UIRender.HotControl = 0;
                Vector2 pos = _Event.GetLocalPosition(m_Content.IsNotNULL() ? m_Content.transform : transform);
                if (canClose)
                {
                    // A release outside the content rect, measured in the content's local space,
                    // starts the fading removal.
                    if (!m_Content.RectInLCS.Contains(pos))
                        Remove(false);
                }
            }
        }

        if (canClose && _Event.Type == UIEventType.Input)
        {
            if (_Event.KeyCode == KeyCode.Escape)
            {
                Remove();
            }
        }

        if (_Event.Type == UIEventType.Input)
            UseEvent(_Event);

        if (_Event.Type == UIEventType.Input)
            UseEvent(_Event);

        // Scroll is swallowed only when the background covers the screen.
        if ((m_PropFlags & PropertyFlag.CreateBackground) != 0 && _Event.Type == UIEventType.Scroll)
        {
            UseEvent(_Event);
        }
    }

    private void FadeTo(float _Target, Action _Action) 
    {
        // Only one fade runs at a time; a new target cancels the old one along with its pending
        // action.
        if (m_Process != null)
            StopCoroutine(m_Process);

        // On an inactive object no fade starts and _Action is never called, so Remove or Disable
        // without the immediate flag then does nothing.
        if (gameObject.activeInHierarchy)
            StartCoroutine(m_Process = FadeCoroutine(_Target, _Action));
    }

    protected virtual void OnHidden()
    {
        ResetHotControlAndFocusControl();
        // Clearing the stored result lets TryAutoHide arm again the next time the dialog is shown.
        m_PreviousAutoHide = null;
    }

    protected virtual void OnShown()
    {
        ResetHotControlAndFocusControl();
        TryAutoHide();
    }

    private void TryAutoHide()
    {
        // Auto-hide is considered only after the first full show and while the phase is set to
        // shown.
        if (!m_Shown || m_Phase == null || !m_Phase.Enable)
        {
            return;
        }

        bool canAutoHide = CanAutoHide();
        // Polled every Update, but a timer starts only when the resolver's result changes to true,
        // not on every frame it stays true.
        if (m_PreviousAutoHide != null && m_PreviousAutoHide == canAutoHide)
        {
            return;
        }

        m_PreviousAutoHide = canAutoHide;
        if (m_PreviousAutoHide.Value)
        {
            StartCoroutine(WaitAndHide());
        }
    }

    private bool CanAutoHide()
    {
        // Needs a resolver and a positive delay, and the resolver must return true; a zero delay
        // turns auto-hide off.
        return m_CanAutoHideResolver != null && m_AutoHideTime > 0f && m_CanAutoHideResolver();
    }

    private System.Collections.IEnumerator WaitAndHide()
    {
        Print.Log("start auto hide dialog...");
        // After m_AutoHideTime seconds, 3 by default, the dialog is removed with the fade-out.
        yield return new WaitForSeconds(m_AutoHideTime);
        Print.Log("remove dialog...");
        Remove();
    }

    public delegate UINode CreateContentMethod(Rect _Rect);

    private void CreateView(CreateContentMethod _CreateContent)
    {
        // Alpha starts at 0, and the FadeTo call below raises it to 1 over 0.3 s.
        EnableAttribute(m_Color = new UIAttributeColor(this));
        m_Color.Alpha = 0f;

        m_Phase = new Smoother(3f, DialogManager.instance.ResolveForStart(m_Behaviour));

        // тайминг сделан с расчета что анимация показа вывала еще один Update
        if (m_Phase.Enable)
            OnShown();
        else
            OnHidden();

        FadeTo(1f, null);

        if ((m_PropFlags & PropertyFlag.CreateBackground) != 0)
        {
            // Full-viewport black screen whose alpha Update links to the phase; it ignores events,
            // so touches go to the dialog itself.
            m_Screen = UIBlackScreen.Create(this, "background", UICamera.viewPort);
            m_Screen.IgnoreEvents = true;
        }

        if (_CreateContent != null)
        {
            LinkChild(m_Content = _CreateContent(m_Rect));

            if ((m_PropFlags & PropertyFlag.Recenter) != 0)
            {
                // Centres the content in the dialog node, rounded to whole units; for example, a
                // node 1280 wide with content 1090 wide gives x = 95.
                m_Content.Rect = new Rect(
                    Mathf.Round((RectInLCS.width - m_Content.Rect.width) / 2f),
                    Mathf.Round((RectInLCS.height - m_Content.Rect.height) / 2f),
                    m_Content.Rect.width,
                    m_Content.Rect.height);
            }

            // m_Rect takes on the content's final, recentred rect, so Update places the content
            // there rather than at the requested rect.
            m_Rect = m_Content.Rect;
        }

        Update();
    }

    void CheckIsBecameVisible()
    {
        if (m_Shown)
            return;

        // Requires the phase to reach exactly 1 while enabled; m_Show then fires once for the
        // dialog's whole lifetime.
        bool visible = m_Phase.Enable && (m_Phase.Phase == 1f);

        if (visible)
        {
            m_Shown = true;

            if (m_Show != null)
                m_Show();
        }
    }

    private System.Collections.IEnumerator FadeCoroutine(float _Target, Action _Action)
    {
        Print.Log("Start dialog " + name + " animation to " + _Target);

        // A target of 0 fades down and any other target fades up, so the loop ends only for
        // targets of 0 or 1, which Clamp01 can reach exactly.
        float delta = _Target == 0f ? -1f : 1f;

        m_Closing = _Target == 0;

        do
        {
            // Yields before the first step, so alpha first changes on the next frame, and the loop
            // stops if the dialog was destroyed in the meantime.
            yield return null;

            if (this.IsNULL())
            {
                yield break;
            }

            // Each frame moves alpha by deltaTime / 0.3; at 60 fps that is about 0.056 per frame,
            // so a full fade takes about 18 frames.
            m_Color.Alpha = Mathf.Clamp01(m_Color.Alpha + delta * Time.deltaTime / FADE_ANIMATION_TIME);

        } while (!Mathf.Approximately(m_Color.Alpha, _Target));

        if (_Action != null)
            _Action();
    }
}
