/*
 * Opens a purchase dialog for a shop item sent to one or more target players. Property items get a
 * window holding a UIItemBuy panel. Other items get a notification dialog with a buy button and,
 * for more than one target, a buy-all button. Every purchase path wraps the caller's handlers so
 * the dialog closes after either outcome.
 */
using System;
using UnityEngine;

public class UIDialogBuy
{
	public static string ID
	{
		get
		{
			// Format pattern; the property branch fills it with the item's TypeID, so each item
			// type gets its own dialog key.
			return "UIDialogBuy_{0}";
		}
	}

	public static UIDialogModal Instantiate(ShopItem _Gift, PlayerInfo[] _Targets, Action<Property> _Success = null, Action<bool> _Failed = null)
	{
		UIDialogModal dialog = null;
		Action close = delegate
		{
			if (dialog.IsNotNULL())
			{
				dialog.Remove();
			}
		};
		if (_Gift.IsProperty)
		{
			dialog = UIDialogModal.Instantiate(string.Format(ID, _Gift.TypeID), new UISize(360f, 332f), delegate(Rect _DialogRect)
			{
				return UIWindowFrame.Create(null, "window_buy", _DialogRect, delegate(UINode _Frame, Rect _FrameRect)
				{
					UIItemBuy itemBuy = UIItemBuy.Create(_Frame, "frame_buy", _FrameRect, _Gift, _Targets, delegate(Property _Property)
					{
						// Optional callbacks: null handlers are skipped, but close still runs.
						if (_Success != null)
						{
							_Success(_Property);
						}
						close();
					}, delegate(bool _OpenStore)
					{
						if (_Failed != null)
						{
							_Failed(_OpenStore);
						}
						close();
					});
					return itemBuy.Rect;
				}, close);
			}, true, null, UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden);
		}
		else
		{
			// Buy-all appears only with two or more targets; with one, its text is empty and its
			// action null.
			bool multipleTargets = _Targets.Length > 1;
			string body = string.Empty;
			// Zero or negative Expiration picks the plain warning; otherwise Expiration / 24 is
			// formatted in, e.g. 72 gives 3.
			body = ((_Gift.Expiration <= 0) ? Language.Get("GIFT_EXPIRES_WARNING") : Utility.StringFormat(Language.Get("GIFT_EXPIRES_WARNING_VIP"), _Gift.Expiration / 24));
			// The first argument chooses single (false) or all-targets (true) purchase; both wrap
			// handlers identically.
			Action actionBuy = UIItemBuy.GetBuyAction(false, _Gift, _Targets, delegate(Property _Item)
			{
				if (_Success != null)
				{
					_Success(_Item);
				}
				close();
			}, delegate(bool _OpenStore)
			{
				if (_Failed != null)
				{
					_Failed(_OpenStore);
				}
				close();
			});
			Action actionBuyAll = UIItemBuy.GetBuyAction(true, _Gift, _Targets, delegate(Property _Item)
			{
				if (_Success != null)
				{
					_Success(_Item);
				}
				close();
			}, delegate(bool _OpenStore)
			{
				if (_Failed != null)
				{
					_Failed(_OpenStore);
				}
				close();
			});
			// Buy-all is priced with GetCost(_Targets.Length), e.g. 3 targets gives GetCost(3),
			// while the buy button always uses GetCost(1).
			dialog = UIDialogNotification.Instantiate(Language.Get("SHOP_GIFT_PAGE").ToUpperInvariant(), string.Empty, _Gift.Name, false, body, UIDialogNotificationContent.BannerColor.White, AtlasManager.instance.PrefetchStoreItemIcon(_Gift.Icon), Language.Get("SHOP_BUY_BUTTON") + " " + _Gift.GetCost(1), actionBuy, _Gift.IsVIP, UIDialog.BehaviourType.HideIfHidden, null, multipleTargets ? Utility.StringFormat(Language.Get("SHOP_BUY_ALL_BUTTON"), _Gift.GetCost(_Targets.Length)) : string.Empty, multipleTargets ? actionBuyAll : null, null, null, new UISize(128f, 128f));
		}
		return dialog;
	}
}
