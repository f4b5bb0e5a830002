using System.Text.RegularExpressions;
using System;
using UnityEngine;
using Network;
using Network.Packets;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.Experimental.Networking;

public static class UrlProcessor
{
	private static System.Action<TableInfo> m_TableInfoAction;
	private static System.Action m_TableAutoSelectAction;
	private static System.Action<string> m_ErrorStringAction;
	private static System.Action m_ByeByeAction;

    public static void Open(string _URL, bool _NewTab = true)
	{
		Uri originalUri = null;
		if (!Uri.TryCreate(_URL, UriKind.Absolute, out originalUri))
		{
			return;
		}

		if (originalUri == null)
		{
			return;
		}

		if (originalUri.Scheme == "pil")
		{
			UrlTools.HttpValueCollection _Values = originalUri.GetValues();

			if (CheckUrlCmd(originalUri, _Values, "playnow"))
			{
				TableInfo _Table = null;
				try
				{
					_Table = new TableInfo() { ID = ulong.Parse(_Values["desk_id"]), ServerID = _Values["server_id"], GameID = AppConfig.GAME_ID };
				}
				catch (Exception)
				{
				}
				
				if (_Table != null)
				{
					TableManager.instance.RequestInfo(_Table, (_InfoTable) =>
					{
						if (!TableManager.instance.HasTableView(_InfoTable))
						{
							TableManager.instance.Observe(_InfoTable, () => MenuMain.Instantiate());
						}
					}, Print.LogError);
				}
				else
				{
					TableManager.instance.PlayNow(() => MenuMain.Instantiate(), true);
				}
			}
			else if (CheckUrlCmd(originalUri, _Values, "redeem"))
			{
				string _Code = _Values["code"];
				if (!string.IsNullOrEmpty(_Code))
				{
					GameClient.instance.Send(new Redeem(_Code));
				}
			}
			else if (CheckUrlCmd(originalUri, _Values, "rateme"))
			{
				#if UNITY_ANDROID && !UNITY_EDITOR
				if (!string.IsNullOrEmpty(AppConfig.RATE_ME_LINK) && PaymentManager.instance.IsStoreInstalled)
				{
					SocialManager.Instance.OpenUrl(AppConfig.RATE_ME_LINK, _NewTab);
				}
				#endif
			}
			else if (CheckUrlCmd(originalUri, _Values, "gift"))
			{
				if (Account.instance.Info != null)
				{
					UIDialogShop.Instantiate(null, new PlayerInfo[] { Account.instance.Info }, ShopClassType.Gift);
				}
			}
			else if (CheckUrlCmd(originalUri, _Values, "property"))
			{
				if (Account.instance.Info != null)
				{
					UIDialogShop.Instantiate(null, new PlayerInfo[] { Account.instance.Info }, ShopClassType.Property);
				}
			}
			else if (CheckUrlCmd(originalUri, _Values, "chips"))
			{
				OpenStoreURL(originalUri, UIStore.PageType.Chips);
			}
			else if (CheckUrlCmd(originalUri, _Values, "gold"))
			{
				OpenStoreURL(originalUri, UIStore.PageType.Coins);
			}
			else if (CheckUrlCmd(originalUri, _Values, "share") || CheckUrlCmd(originalUri, _Values, "invite"))
			{
				if (InviteManager.IsSupport)
				{
					MenuFriends.Instantiate(UIFriends.PageType.Invite);
				}
			}
			else if (CheckUrlCmd(originalUri, _Values, "share/chips") || CheckUrlCmd(originalUri, _Values, "invite/chips"))
			{
				if (InviteManager.IsSupport)
				{
					UIDialogInvite.Instantiate("chips");
				}
			}
            else if (CheckUrlCmd(originalUri, _Values, "share/gold") || CheckUrlCmd(originalUri, _Values, "invite/gold"))
            {
				if (InviteManager.IsSupport)
				{
					UIDialogInvite.Instantiate("gold");
				}
			}
			else if (CheckUrlCmd(originalUri, _Values, "share/vip") || CheckUrlCmd(originalUri, _Values, "invite/vip"))
			{
				if (InviteManager.IsSupport)
				{
                    UIDialogInvite.Instantiate("vip");
				}
			}
            else if (CheckUrlCmd(originalUri, _Values, "share/voice") || CheckUrlCmd(originalUri, _Values, "invite/voice"))
            {
				if (InviteManager.IsSupport)
				{
					UIDialogInvite.Instantiate("voice");
				}
			}
			else if (CheckUrlCmd( originalUri, _Values, "support"))
			{
				MenuSignals.Instantiate(UISignals.PageType.Support);
			}
			else if (CheckUrlCmd(originalUri, _Values, "messages"))
			{
				ulong _PlayerID;
				PlayerInfo _Player = ulong.TryParse(_Values["playerID"], out _PlayerID) ? new PlayerInfo() { ID = _PlayerID } : null;

				MenuSignals.Instantiate(UISignals.PageType.Messages, _Player);
			}
			else if (CheckUrlCmd(originalUri, _Values, "events"))
			{
				MenuSignals.Instantiate(UISignals.PageType.Events);
			}
			else if (CheckUrlCmd(originalUri, _Values, "help"))
			{
				MenuHelp.Instantiate();
			}
			else if (CheckUrlCmd(originalUri, _Values, "settings"))
			{
				MenuSettings.Instantiate();
			}
			else if (CheckUrlCmd(originalUri, _Values, "avatar"))
			{
				MenuProfile.Instantiate(ExtensionUri.GetValues(originalUri)["path"]);
			}
			else if (CheckUrlCmd(originalUri, _Values, "moregames"))
			{
				if (UIDialogMoreGames.CanShow)
				{
					UIDialogMoreGames.Instantiate();
				}
			}
			else if (CheckUrlCmd(originalUri, _Values, "profile"))
			{
				MenuProfile.Instantiate(null);
			}
			else if (CheckUrlCmd(originalUri, _Values, "dailyquests"))
			{
				MenuQuests.Instantiate();
			}
			else if (CheckUrlCmd(originalUri, _Values, "desks"))
			{
				MenuLobby.Instantiate();
			}
		}
		else
		{
			UIProcessing.Instantiate();
			RequestLastRedirect(_URL,
				(_FinalUrl) => 
					{
						UIProcessing.DestroyInstance();
						if (OpenStoreProduct(_FinalUrl, _NewTab))
						{
							return;
						}
						SocialManager.Instance.OpenUrl(_FinalUrl, _NewTab);
					});
		}
	}
#region internal
	/// <summary>
	/// Return app-id from url
	/// </summary>
	/// <param name="_Url">Store url</param>
	private static string GetAppIdFromUrl(string _Url)
	{
		if (string.IsNullOrEmpty(_Url))
		{
			return null;
		}

		Regex[] _RegexesIp =
		{
			new Regex(@"market://details\?id=(?<id>[\w.]+)"),
			new Regex(@"https://play\.google\.com/store/apps/details\?id=(?<id>[\w.]+)"),
			new Regex(@"http://play\.google\.com/store/apps/details\?id=(?<id>[\w.]+)"),
		};

		for (int _Index = 0; _Index < _RegexesIp.Length; _Index++)
		{
			Match _Match = _RegexesIp[_Index].Match(_Url);
			if (_Match.Success)
			{
				return _Match.Groups["id"].Value;
			}
		}

		return null;
	}
	private static GameInfo GetGameByStoreID(string _AppID)
	{
		if (Account.instance == null || Account.instance.Games == null)
		{
			return null;

		}
		foreach (var _Game in Account.instance.Games)
		{
			if (string.Compare(_Game.StoreID, _AppID, StringComparison.OrdinalIgnoreCase) == 0)
			{
				return _Game;
			}
		}
		return null;
	}
	private static bool OpenStoreProduct(string _FinalUrl, bool _NewTab)
	{
		string _AppID = GetAppIdFromUrl(_FinalUrl);
		if (!string.IsNullOrEmpty(_AppID))
		{
			// try find game by _AppID
			GameInfo _Game = GetGameByStoreID(_AppID);
			if (_Game != null)
			{
				// Game was found
				string _LaunchUrl = string.Empty;
				if (!string.IsNullOrEmpty(_Game.LaunchURL))
				{
					_LaunchUrl = ExternalApp.GetOpenLaunchUrl(_Game.LaunchURL.Split(new char[] { ',' }));
				}

				if (!string.IsNullOrEmpty(_LaunchUrl))
				{
					Print.Log("xxx open game id = " + _Game.ID + "; launch url = " + _LaunchUrl);
					ExternalApp.Open(_Game.ID);
					return true;
				}
			}
		}
		return false;
	}

	private static bool CheckUrlCmd( Uri _Uri, UrlTools.HttpValueCollection _Values, string _Command )
	{
		return _Uri.Host + _Uri.AbsolutePath == "cmd/" + _Command || _Values["cmd"] == _Command;
	}

	private static void OpenStoreURL(Uri _Uri, UIStore.PageType _PageType)
	{
		UrlTools.HttpValueCollection _Values = _Uri.GetValues();
		string _TierId = _Values["tier_id"];
		if (!string.IsNullOrEmpty(_TierId))
		{
			StoreItem.Select _SelectItem = StoreItem.SelectItemByID(_TierId);
			string _Type = _Values["type"];
			if (!string.IsNullOrEmpty(_Type) && _Type == "dialog")
			{
				string _Title = WWW.UnEscapeURL(_Values["title"]);
				if (string.IsNullOrEmpty(_Title))
				{
					_Title = Language.Get("STORE_MENU_TITLE");
				}
				
				UIDialogStoreItem.Instantiate(UIDialogModal.DEFAULT_ID, _Title, 
					new UIContentButton[]
						{ 
						new UIContentButton() { Text = Language.Get("STORE_MENU_TITLE"), Delegate = () => MenuStore.Instantiate(_PageType, _SelectItem)},
						new UIContentButton() { Text = Language.Get("ERROR_NOT_ENOUGH_CHIPS_BUTTON"), Type = UIContentButton.ButtonType.Positive}
						}, 
					_SelectItem,
					UIStore.GetRequestByPage(_PageType),
					true
				);
			}
			else if (!string.IsNullOrEmpty(_Type) && _Type == "buy")
			{
				UIProcessing.Instantiate(Language.Get("STORE_CONNECTING_TO_STORE"));
				PaymentManager.instance.RequestStoreTiers(UIStore.GetRequestByPage(_PageType), new Rect(),
					_Items =>
					{
						UIProcessing.DestroyInstance();
						PaymentManager.StoreTier _Tier = _SelectItem(new List<StoreItem>(System.Linq.Enumerable.Cast<StoreItem>(_Items))) as PaymentManager.StoreTier;
						if (_Tier != null)
						{
							PaymentManager.instance.Purchase(_Tier);
						}
					},
					_Error =>
					{
						UIProcessing.DestroyInstance();
					});
			}
            else
            {
                MenuStore.Instantiate(_PageType, _SelectItem);
            }
		}
		else
		{
			MenuStore.Instantiate(_PageType);
		}
	}

	private static void RequestLastRedirect(string _URL, System.Action<string> _Callback)
	{
		GameManager.instance.StartCoroutine(RequestLastRedirectCoroutine(_URL, _Callback));
	}

	private static IEnumerator RequestLastRedirectCoroutine(string _Url, System.Action<string> _Callback)
	{
		string _AppId = GetAppIdFromUrl(_Url);
		if (!string.IsNullOrEmpty(_AppId))
		{
			if (_Callback != null)
			{
				_Callback(_Url);
			}
			yield break;
		}
		UnityWebRequest _Www = UnityWebRequest.Get(_Url);
		yield return _Www.Send();
		
		Print.Log("finalUrl = " + _Www.url);
		if (_Callback != null)
		{
			_Callback(_Www.url);
		}
	}
	
#endregion
}
