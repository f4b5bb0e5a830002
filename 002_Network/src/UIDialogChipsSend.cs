/*
 * Runs the chip transfer to another player. A balance under MIN_ACCOUNT_MONEY gets an error at
 * once; otherwise a processing spinner shows while the daily transfer limit is requested from the
 * server. A zero limit, or an available amount (the lesser of limit and real balance) under
 * DAILY_LIMIT, gives an error text dialog, with a store button when gift purchase is available and
 * remote config is SendAndBuy. Otherwise a slider dialog picks an amount and sends a Transfer
 * packet; each reply path destroys the spinner before showing anything else.
 */
using UnityEngine;

using System;

public class UIDialogChipsSend
{
	/// <summary>
	/// Real balance required before the limit is even requested.
	/// </summary>
	private const double MIN_ACCOUNT_MONEY = 30000.0;
	/// <summary>
	/// Used as the slider minimum, so a transfer below this amount cannot be chosen.
	/// </summary>
	private const double DAILY_LIMIT = 1000.0;
	
	public static string ID
	{
		get
		{
			return "UIDialogChipsSend";
		}
	}
	
	#region INSTANTIATE
	public static void Instantiate(PlayerInfo _Player)
	{
		UIProcessing.Instantiate();
		UIDialogModal dialog = null;
		System.Action close = delegate()
		{
			if(dialog.IsNotNULL())
				dialog.Remove();
		};
		// Closes the transfer dialog and opens the chips store page with the recipient passed
		// along.
		System.Action sendChipsOverMax = delegate()
		{
			close();
			StatisticManager.LogUIButtonClick("send_chips_overmax_store_button");
			MenuStore.Instantiate(UIStore.PageType.Chips, null, _Player);
		};
		if(Account.instance.Info.RealAmount >= MIN_ACCOUNT_MONEY)
		{
			// Store buttons appear only when both conditions hold.
			bool canBuyChips = PaymentManager.instance.GiftPurchaseAvaible && RemoteConfig.SendChipsMode == Project.SendChipsMode.SendAndBuy;
			GameClient.instance.Send(
				new Network.Packets.GetTransferLimit(
					(long _Limit) =>
					{
						UIProcessing.DestroyInstance();
						double Min = DAILY_LIMIT;
						// Evaluated on each call, so the slider max follows the current balance:
						// limit 5000 with 3000 held gives 3000.
						Func<double> MaxResolver = () => { return Math.Min(_Limit, Account.instance.Info.RealAmount); };
						double Default = MaxResolver();
						// Example: limit 5000 and balance 800 give Default 800, below 1000, so the
						// error text shows both values.
						if(_Limit == 0 || Default < Min)
						{
							var buttons = new System.Collections.Generic.List<UIContentButton> { new UIContentButton {Text = Language.Get("GENERAL_OK"), Delegate = close} };
							if (canBuyChips)
								buttons.Add(new UIContentButton { Text = Language.Get("DIALOG_CHIPS_TRANSFER_BUY"), Delegate = sendChipsOverMax });
							string Text = _Limit == 0 ?
								Language.Get("ERROR_EXCEEDED_DAILY_SENDING_LIMIT") :
								Utility.StringFormat(Language.Get("ERROR_AVAILABLE_LESS_THEN_MIN"), new object[] { Default, Min });
							string Title = Language.Get("DIALOG_CHIPS_TRANSFER_TITLE");
							// A lone OK button gets the large layout.
							bool big = buttons.Count < 2;
							UIDialogText.Instantiate("error_chips",
								new UISize(740, 100),
								Title,
								Text,
								buttons.ToArray(),
								true,
								UIPriority.Dialog,
								UIDialog.BehaviourType.HideIfHidden,
								big);
							
							if(_Limit == 0)
								StatisticManager.LogErrorMessage("ERROR_EXCEEDED_DAILY_SENDING_LIMIT");
							else
								StatisticManager.LogErrorMessage("ERROR_AVAILABLE_LESS_THEN_MIN");
						} else
						{
							dialog = UIDialogModal.Instantiate(
								ID,
								delegate(Rect _DialogRect) {
		                            return UIWindowFrame.Create(null, "window_chips", _DialogRect, delegate(UINode _Frame, Rect _FrameRect) {
		                                UIChips Content =
											UIChips.Create(
		                                   _Frame, "frame_chips", _FrameRect, 
		                                   Language.Get("DIALOG_CHIPS_TRANSFER_TITLE"),
		                                   Account.instance.Info.RealAmount,
		                                   Min, MaxResolver, 
		                                   (Default + Min) / 2, Language.Get("DIALOG_CHIPS_TRANSFER_BUTTON"),
											canBuyChips ? Language.Get("DIALOG_CHIPS_TRANSFER_BUY") : null, canBuyChips,
											canBuyChips ? MaxResolver : (System.Func<double>)null,
											MaxResolver);
		                                Content.ChipsAction = 
											delegate(double _Amount)
											{
												UIProcessing.Instantiate(Language.Get("DIALOG_CHIPS_TRANSFERING"));
												GameClient.instance.Send(
													new Network.Packets.Transfer(_Player.ID,
			                                              (long)_Amount,
			                                              delegate
			                                              {
			                                                  UIProcessing.DestroyInstance();
			                                                  close();
															  // The local copy of the recipient's balances changes
															  // only after the server confirms the transfer.
															  _Player.RealAmount += _Amount;
															  _Player.Amount += _Amount;
			                                              },
			                                              delegate(string _Error)
			                                              {
			                                                  UIProcessing.DestroyInstance();
															  UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID,
			                                                      Language.Get("ERROR"),
			                                                      Language.Get("ERROR_PACKET_TRANSFER"),
			                                                      true,
															          UIDialog.BehaviourType.HideIfHidden);
															  StatisticManager.LogErrorMessage("ERROR_PACKET_TRANSFER");
			                                              },
														  delegate
														  {
															  UIProcessing.DestroyInstance();
														  })
												);
											};
										// Without store access the over-max handler stays unset
										// and the over-max button text is null.
										if(canBuyChips)
										{
											Content.ChipsOverMax = delegate()
											{
												sendChipsOverMax();
											};
										}
		                                return Content.Rect;
		                            }, close);
		                        },
		                        true,
		                        UIDialog.BehaviourType.HideIfHidden);
						}
				},
				delegate(string _Error)
				{
					UIProcessing.DestroyInstance();
					UIProcessing.DestroyInstance();
					UIDialogText.Instantiate("error_chips",
				                         Language.Get("DIALOG_CHIPS_TRANSFER_TITLE"),
				                         Language.Get("ERROR_PACKET_GET_TRANSFER_LIMIT"),
											 true,
											 UIDialog.BehaviourType.HideIfHidden);
					StatisticManager.LogErrorMessage("ERROR_PACKET_GET_TRANSFER_LIMIT");
				}));
		} else
		{
			UIProcessing.DestroyInstance();
			UIDialogText.Instantiate("error_chips",
			                         Language.Get("DIALOG_CHIPS_TRANSFER_TITLE"),
			                         Language.Get("ERROR_MONEY_MUST_BE_LEAST_30K"),
										true,
										UIDialog.BehaviourType.HideIfHidden);
			StatisticManager.LogErrorMessage("ERROR_MONEY_MUST_BE_LEAST_30K");
		}
	}
	#endregion // INSTANTIATE
} // class UIDialogChipsSend
