/*
 * A full-viewport UI node, created under a Blackjack object, that captures touch input and raises
 * it again as three events. A touch down claims UIRender.HotControl for this node. Later move and
 * up events reach subscribers only while this node still holds that control, and the up event
 * gives the control back.
 */
using System;
using UnityEngine;

public class GUIScreenBlackjack : UINode {
    public event Action<UIEvent> OnTouchDown;
    public event Action<UIEvent> OnTouchMove;
    public event Action<UIEvent> OnTouchUp;

    public static GUIScreenBlackjack Instantiate(Blackjack _Blackjack) {
        GUIScreenBlackjack Instance = UITools.CreateObject<GUIScreenBlackjack>(_Blackjack, "GUIScreen");
        Instance.Create();
        return Instance;
    }

    public override UIEventType SupportEvents {
        get {
            UIEventType res = base.SupportEvents | UIEventType.TouchDown | UIEventType.TouchUp | UIEventType.TouchMove;
            return res;
        }
    }

    public override void OnProcessEvent(UIEvent _Event) {
        switch(_Event.Type) {
            case UIEventType.TouchDown:
            // The check variant still claims HotControl and consumes the event, but it does not
            // raise OnTouchDown.
            case UIEventType.TouchDown | UIEventType.Check:
                UIRender.HotControl = UniqueID;
                if(!_Event.IsCheck && OnTouchDown != null) {
                    OnTouchDown(_Event);
                }
                UseEvent(_Event);
                break;
            case UIEventType.TouchMove:
                if(UIRender.HotControl == UniqueID && OnTouchMove != null) {
                    OnTouchMove(_Event);
                }
                break;
            case UIEventType.TouchUp:
                if(UIRender.HotControl == UniqueID) {
                    if(OnTouchUp != null) {
                        OnTouchUp(_Event);
                    }
                    // The reset comes after the handler, so moves after the release no longer
                    // reach this node until the next touch down.
                    UIRender.HotControl = 0;
                }
                break;
        }
        
        base.OnProcessEvent(_Event);
    }

    private void Create() {
        base.Create(UICamera.viewPort);
    }
}
