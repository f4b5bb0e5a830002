/*
 * Shows notification banners one at a time, sliding each in to offset 0, holding it, and sliding
 * it toward -122 before removing it. Show builds a notification whose background button matches
 * the content's rect and places it at minus its own height. It becomes active at once if no active
 * notification exists; otherwise it waits in a static queue. When an instance is destroyed, the
 * next queued one is dequeued and started, and the Return callback runs. The queue and the active
 * reference are shared by all instances; Reset empties the queue and removes the active one.
 */
using System.Collections;
using System;using System.Collections.Generic;using System.Linq;using UnityEngine;


public class UINotification : UINode, IServerEventView
{
    const float DEFAULT_LIFETIME = 5f;
    const float MOVING_ANIMATION_TIME = 2f;
    const float DISAPPEARING_ANIMATION_TIME = 2f;

    /// <summary>
    /// Shared by every instance: a new notification starts immediately only when
    /// m_ActiveNotification reads as null through IsNULL.
    /// </summary>
    static Queue<UINotification> m_PendingNotifications = new Queue<UINotification>();
    static UINotification m_ActiveNotification = null;

    static Rect DefaultRect
    {
        get {
            return new Rect(0, 0, UICamera.width, 122);
        }
    }

    /// <summary>
    /// Offset y that the disappear animation lerps toward, minus the 122 default banner height.
    /// </summary>
    float m_AnimationDisappearHeight = -122;
    float m_MovingAnimationStarted;
    float m_DisappearingAnimationStarted;

    float m_AnimationDestinationHeight;

    System.Action m_Return;
    public Action Return
    {
        get
        {
            return m_Return;
        }
        set
        {
            m_Return = value;
        }
    }

    /// <summary>
    /// Starting the next queued notification here makes queued banners play one after another;
    /// Return runs after that.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if(m_PendingNotifications.Count > 0)
        {
            m_ActiveNotification = m_PendingNotifications.Dequeue();
            m_ActiveNotification.StartAnimation();
        }

        if (m_Return != null) {
            m_Return();
        }
    }

    public void Remove(bool _Immediate = false)
    {
        if (this.IsNULL())
        {
            return;
        }

        base.Remove(-1f);

    }

    /// <summary>
    /// The queue is cleared before the active one is removed, so its OnDestroy finds nothing to
    /// dequeue whenever it runs.
    /// </summary>
    public static void Reset()
    {
        m_PendingNotifications.Clear();
        if(m_ActiveNotification.IsNotNULL())
        {
            m_ActiveNotification.Remove();
        }
    }

    public static UINode Show(string _Text)
    {
        return Show((_Rect) =>
        {
            return UILabel.Create(null, "text", _Rect, _Text, UIRender.GetStyle("dialog_notification_label"));
        });
    }

    public static UINode Show(Action<UINode, Rect> _CreateContent)
    {
        return Show((_Rect) =>
        {
            UINode content = UINode.Create(null, "content_node", _Rect);
            if (_CreateContent != null)
            {
                _CreateContent(content, _Rect);
            }
            return content;
        });
    }

    /// <summary>
    /// Title is 50 high at the top; text starts at y 50 with height reduced by 60, both spanning
    /// the full camera width.
    /// </summary>
    public static UINode Show(string _title, string _text)
    {
        return Show((_Rect) =>
        {
            UINode node = UINode.Create(null, "content_node", _Rect);
            UILabel.Create(node, "title", new Rect(_Rect.x, _Rect.y, UICamera.width, 50), _title, UIRender.GetStyle("dialog_notification_title"));
            UILabel.Create(node, "text", new Rect(_Rect.x, 50, UICamera.width, _Rect.height - 60), _text, UIRender.GetStyle("dialog_notification_label"));
            // The close icon is only a picture; because it ignores events, clicks reach the
            // background button, which removes the banner.
            CreateCloseButton(node);
            node.ApplyBoundChildRectToSelf();
            return node;
        }, 0f);
    }

    /// <summary>
    /// Content is built before queuing, so a queued notification already exists at its hidden
    /// offset while it waits.
    /// </summary>
    static UINode Show(UIDialogModal.CreateContentMethod _CreateContent, float _LifeTime = 0)
    {
        UINotification notification = UITools.CreateObject<UINotification>(null, "dialog_notification");
        notification.CreateView(_CreateContent);

        if (m_ActiveNotification.IsNULL())
        {
            m_ActiveNotification = notification;
            notification.StartAnimation();
        }
        else
        {
            m_PendingNotifications.Enqueue(notification);
        }

        return notification;
    }

    void CreateView(UIDialogModal.CreateContentMethod _CreateContent)
    {
        // Clicking anywhere on the background removes the notification before its timeout.
        UIButton background = UIButton.Create(this, "background", DefaultRect, null, UIRender.GetStyle("notification_background"), () =>
        {
            Remove();
        });
        background.Color = new Color(0.3671875f, 0.3671875f, 0.3671875f, 1);

        UIRender.RegisterGroup(this, DefaultRect, UIPriority.Dialog);

        UINode view = _CreateContent(DefaultRect);
        // Set both before and after LinkChild so the background matches the view's rect as it
        // stands after linking.
        background.Rect = view.Rect;
        LinkChild(view);
        background.Rect = view.Rect;

        ApplyBoundChildRectToSelf();
        // The starting point from which StartAnimation moves the banner to 0.
        MoveImmediate(-RectInLCS.height);
    }

    static void CreateCloseButton(UINode _parent)
    {

        // Square icon as tall as the parent, right-aligned: a parent 1280 wide and 110 high puts
        // it at x 1170, 110 by 110.
        UIImage icon = UIImage.Create(_parent, "close_button", new Rect(_parent.Rect.width - _parent.Rect.height, 0f, _parent.Rect.height, _parent.Rect.height),
                     UIRender.GetStyle("dialog_notification_close_icon"));
        icon.IgnoreEvents = true;

    }

    void StartAnimation()
    {
        MoveTo(0f);
        // Disappear starts together with the slide-in, so the five-second lifetime counts from the
        // start of the slide, not its end.
        StartCoroutine(Disappear(DEFAULT_LIFETIME));
    }

    void MoveTo(float _y)
    {
        // Stopping by name first keeps two MovingCoroutines from lerping Offset at once; Unity
        // stops by string only coroutines started by string.
        StopCoroutine("MovingCoroutine");
        m_MovingAnimationStarted = Time.time;
        m_AnimationDestinationHeight = _y;
        StartCoroutine("MovingCoroutine");
    }

    void MoveToRelative(float _y)
    {
        StopCoroutine("MovingCoroutine");
        m_MovingAnimationStarted = Time.time;
        m_AnimationDestinationHeight += _y;
        StartCoroutine("MovingCoroutine");
    }

    void MoveImmediate(float _y)
    {
        Offset = new Vector2(Offset.x, _y);
    }

    IEnumerator MovingCoroutine()
    {
        while (true)
        {
            // Phase goes from 0 to 1 over two seconds, and the loop ends once it passes 1. Each
            // frame lerps from the current offset rather than the start, so steps shrink as the
            // banner nears its destination.
            var phase = (Time.time - m_MovingAnimationStarted) / MOVING_ANIMATION_TIME;
            if (phase > 1f)
            {
                yield break;
            }
            MoveImmediate(Mathf.Lerp(Offset.y, m_AnimationDestinationHeight, phase));
            yield return null;
        }
    }

    IEnumerator Disappear(float _timeout)
    {
        yield return new WaitForSeconds(_timeout);

        // After the wait, the same current-offset lerp runs for two seconds toward
        // m_AnimationDisappearHeight.
        m_DisappearingAnimationStarted = Time.time;
        while (true)
        {
            var phase = (Time.time - m_DisappearingAnimationStarted) / DISAPPEARING_ANIMATION_TIME;
            if (phase > 1f)
            {
                break;
            }
            MoveImmediate(Mathf.Lerp(Offset.y, m_AnimationDisappearHeight, phase));
            yield return null;
        }

        // Removal after the slide-out leads to OnDestroy, which hands over to the next queued
        // notification.
        Remove();
    }
}
