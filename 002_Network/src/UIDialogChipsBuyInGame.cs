/*
 * Offers an in-game buy-in for a table. The spendable amount is the account's real balance plus
 * the money of the account's own seated players that are not leaving, capped by the table's
 * maximum buy-in. If that cap exceeds the minimum a chips slider dialog opens; if they are equal
 * the success callback gets that amount with no dialog; otherwise the not-enough-chips flow runs.
 * The shared Close calls _Close only when no buy-in succeeded.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIDialogChipsBuyInGame
{
	public static string ID
	{
		get
		{
			return "UIDialogChipsBuyInGame";
		}
	}
	
	#region INSTANTIATE
	public static void Instantiate(Table _Table, TableInfo _Info, UINodeObserver _Holder, System.Action<long> _Success, System.Action _Close)
	{
		double userAmount = Account.instance != null ? Account.instance.Info.RealAmount : 0;

		if( _Table.IsNotNULL() )
		{
			// Chips this account already has on the table count toward what can be bought in.
			foreach( PlayerBase player in _Table.Players )
			{
                if( player != null && player.Info != null && player.Info.IsAccount && player.Leave == false)
					userAmount += player.Money;
			}
		}

		System.Func<double> MaxResoulver = () =>
		{
			return (long)Math.Min(userAmount, _Info.Buyin.MaxBuyin);
		};
		long Min = (long)_Info.Buyin.MinBuyin;
		long MaxAmount = (long)Math.Min(userAmount, _Info.Buyin.MaxBuyin);
		// With no previous buy-in the slider starts halfway: Min 100 and MaxAmount 500 give 300;
		// otherwise the previous buy-in clipped to MaxAmount.
		double DefaultValue = _Info.YourBuyIn == 0 ? (Min + MaxAmount) * 0.5 : Math.Min(_Info.YourBuyIn, MaxAmount);
		System.Func<double> MaxOverResolver = () =>
		{
			return (long)Math.Min(userAmount, _Info.Buyin.MaxBuyin);
		};
		UIDialogModal Dialog = null;
		bool succeed = false;
		System.Action Close = () =>
		{
			if(!succeed)
				if(_Close != null)
					_Close();
			if(Dialog.IsNotNULL())
				Dialog.Remove();
		};

		if(MaxAmount > Min)
			Dialog = UIDialogModal.Instantiate(
				ID,
				_Holder,
				delegate(Rect _DialogRect) {
					return UIWindowFrame.Create(null, "window_chips", _DialogRect, delegate(UINode _Frame, Rect _FrameRect) {
						UIChips Content = 
							UIChips.Create(
								_Frame, "frame_chips", _FrameRect, 
								Language.Get("DIALOG_CHIPS_BUYINGAME_TITLE"),
								userAmount,
								Min, MaxResoulver, 
								DefaultValue , Language.Get("DIALOG_CHIPS_BUYINGAME_BUTTON"),
								Language.Get("DIALOG_CHIPS_BUY_CHIPS"), false,
								MaxOverResolver,
								MaxOverResolver);
						// succeed is set only when a success callback exists, so a later Close
						// skips _Close only in that case.
						Content.ChipsAction = 
							delegate(double _Amount) 
							{
								if(Dialog.IsNotNULL())
									Dialog.Remove();
								if(_Success != null)
								{
									succeed = true;
									_Success((long)_Amount);
								}
							};
						Content.ChipsOverMax = 
							delegate()
							{
								Close();
								StatisticManager.LogUIButtonClick("buyin_store_button");
								StoreItem.Select Selection = 
									delegate(System.Collections.Generic.List<StoreItem> _Items)
									{
										// Picks the first item covering the shortfall: slider
										// value 800 with 500 available needs an item of at least
										// 300; null if none does.
										double Delta = Content.ValueGUI - userAmount;
										foreach(StoreItem item in _Items)
										{
											if(item.Amount >= Delta)
												return item;
										}
										return null;
									};
								MenuStore.Instantiate(UIStore.PageType.Chips, Selection, null);
							};
						return Content.Rect;
				}, Close);
			},
				true,
				Close,
				UIDialog.BehaviourType.HideIfHidden
				);
		else if (Min == MaxAmount)
		{
			if(_Success != null)
				_Success(MaxAmount);
		}
		else
		{
			GameManager.instance.IsEnoughChips(
				Min,
				null,
				"NOT_ENOUGH_CHIPS_TITLE_FOR_PLAY",
				"NOT_ENOUGH_CHIPS_MESSAGE",
				Close);
		}
	}
	
	#endregion // INSTANTIATE
	
} // class UIDialogChipsBuyInGame
