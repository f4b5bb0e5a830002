/*
 * Builds a notification modal with a title, value, text, icon and up to two buttons inside a
 * window frame. Each button runs the caller's action and then closes the dialog. The content hangs
 * under a pivot node that is created inside the layout callback and then faded and scaled in by a
 * coroutine. The dialog is returned so the caller can keep a reference to it.
 */
using UnityEngine;
using System.Collections;

public class UIDialogNotification {

	public static string ID { get { return "UIDialogNotification"; } }

	public static UIDialogModal Instantiate(
			string _Title, 
			string _Subtitle,
			string _Value, 
			bool _YellowValue, 
			string _Text,
			UIDialogNotificationContent.BannerColor _BannerColor,
			UIStyle _IconStyle,
			string _ActionButtonText,
			System.Action _Action,
			bool _ActionButtonGold = false,
			UIDialog.BehaviourType _BehaviourType = UIDialog.BehaviourType.HideIfHidden, 
			System.Action _ShowAction = null, 
			string _SecondButtonText = "",
			System.Action _SecondAction = null,
			System.Action _Return = null, 
			System.Func<bool> _CanAutoHideResolver = null,
			UISize? _IconSize = null) {
        UIDialogModal dialog = null;
        System.Action close = () => {
            if (dialog.IsNotNULL()) {
                dialog.Remove();
            }
        };
		UINode pivot = null;
        dialog = UIDialogModal.Instantiate(ID, Account.instance.DialogHolder, new UISize(756, 560), (_DialogRect) => {
			// The pivot is offset by half the dialog width and takes the dialog's full size; the
			// frame is laid out in the pivot's local rect.
			pivot = UINode.Create(null, "dialog_pivot", new Rect(0.5f * _DialogRect.width, 0, _DialogRect.width, _DialogRect.height), true);
            UIWindowFrame.Create(pivot, "Window_NotificationDialog", pivot.RectInLCS, (frame, frameRect) => {
                UIDialogNotificationContent content = UIDialogNotificationContent.Create(
					frame, 
					frameRect, 
					_Title, 
					_Subtitle, 
					_Value, 
					_YellowValue, 
					_Text, 
					_BannerColor, 
					_IconStyle, 
					_IconSize != null ? _IconSize.Value : new UISize(float.MaxValue, float.MaxValue),
					_ActionButtonText, () => {
						// The caller's action runs first and the dialog closes after it, even when
						// no action was supplied.
						if(_Action != null) _Action();
						close();
					},
					_ActionButtonGold,
					_SecondButtonText, () => {
						if(_SecondAction != null) _SecondAction();
						close();
					},
					_Return);
                return content.Rect;
            }, close);
			// This starting alpha matches the fade's start value, so the node never shows at full
			// opacity during the initial delay.
			pivot.Alpha = 0.1f;
			pivot.StartCoroutine(AnimateShow(pivot));
			return pivot;
        }, true, null, UIPriority.Dialog, _ShowAction, _BehaviourType, _CanAutoHideResolver);
        return dialog;
    }

    /// <summary>
    /// Waits 0.1s, then fades alpha from 0.1 to 1 over 0.3s while it scales from 0.1 to 1.05 over
    /// about 0.107s. It then settles elastically back to 1 over 0.3s.
    /// </summary>
    private static IEnumerator AnimateShow(UINode _Node) {
		yield return new WaitForSeconds(0.1f);
		// The fade is started but not awaited, so it runs alongside the scale-up.
		_Node.StartCoroutine (Coroutines.ColorLerp (_Node, new Color (1, 1, 1, 0.1f), new Color (1, 1, 1, 1), 0.3f));
		yield return _Node.StartCoroutine (Coroutines.ScaleLerp (_Node.transform, new Vector3(0.1f, 0.1f, 0.1f), new Vector3(1.05f, 1.05f, 1.05f), 0.32f / 3.0f));
		// The node may have been destroyed during the scale-up, for example if the dialog was
		// closed, so the animation stops.
		if (_Node.IsNULL())
			yield break;
		yield return _Node.StartCoroutine (Coroutines.ScaleEaseOutElastic (_Node.transform, new Vector3(1.05f, 1.05f, 1.05f), new Vector3(1, 1, 1), 0.3f));
	}
}
