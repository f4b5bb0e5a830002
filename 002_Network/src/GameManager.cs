using System;
using System.IO;
using Network.Packets;
using UnityEngine;

/// <summary>
/// The boot object of the first scene: it starts the SDKs and the UI, opens the login screen, and
/// then stays for the whole run as the coroutine host of the static services and the owner of the
/// account actions that need the device (avatar, location, skin, the funds check).
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// The Java class that shows the device's picture gallery.
    /// </summary>
    private const string PHOTO_PICKER_CLASS = "com.casino.utils.PhotoPicker";

    public static GameManager instance;

    /// <summary>
    /// True once the application is quitting: objects destroyed then must not rebuild anything.
    /// </summary>
    public static bool IsClosing { get; private set; }

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Runs after every object of the first scene is awake: the crash log, the SDKs that have settings, the UI
    /// skins and the multiview, then the login screen, which logs in by itself.
    /// </summary>
    void Start()
    {
        ExceptionManager.Init();
        if (!string.IsNullOrEmpty(AppConfig.GOOGLE_ANALITICS))
        {
            GoogleAnalitics.Initialize(AppConfig.GOOGLE_ANALITICS, false);
        }
        if (!string.IsNullOrEmpty(AppConfig.CHARTBOOST_APP_ID))
        {
            ChartBoostManager.Init(AppConfig.CHARTBOOST_APP_ID, AppConfig.CHARTBOOST_APP_SIGNATURE);
        }
        UIRender.instance.Init();
        MultiviewManager.instance.Init();
        MenuLogin.Instantiate(true, false);
    }

    void OnApplicationQuit()
    {
        IsClosing = true;
    }

    /// <summary>
    /// Creates the connection keeper once the first login succeeded; it re-logs in after every
    /// reconnect from then on.
    /// </summary>
    public void CreateConnector()
    {
        if (Connector.instance == null)
        {
            new GameObject("Connector").AddComponent<Connector>();
        }
    }

    /// <summary>
    /// Starts the game over from the login screen (which logs in again by itself), so every view
    /// is built anew with the changed settings.
    /// </summary>
    public void RestartApp()
    {
        MenuLogin.Instantiate(true, false);
    }

    /// <summary>
    /// Tells the automation host which device a new player logged in from (the request parameters
    /// with the device's).
    /// </summary>
    public void SendDeviceTrackInfo()
    {
        HttpManager.GET("device track", string.Format("{0}base.{1}/poker/automation/device_track.php?{2}",
                                                      AppConfig.DEFAULT_HTTP_SCHEME, AppConfig.AUTOMATION_DOMAIN_NAME, Utility.GetRequestParams(true)), null);
    }

    /// <summary>
    /// Makes _Avatar the player's picture: a picture file of the device is uploaded (base64 in the
    /// field "avatar"), a social network's picture URL is passed on ("avatar_url"); once the host
    /// has it, SAVEAVATAR makes the server use it.
    /// </summary>
    public void UpdateAvatar(string _Avatar)
    {
        if (string.IsNullOrEmpty(_Avatar))
        {
            return;
        }
        WWWForm form = new WWWForm();
        if (File.Exists(_Avatar))
        {
            form.AddField("avatar", Convert.ToBase64String(File.ReadAllBytes(_Avatar)));
        }
        else
        {
            form.AddField("avatar_url", _Avatar);
        }
        string url = string.Format("{0}base.{1}/poker/automation/upload_avatar.php?{2}",
                                   AppConfig.DEFAULT_HTTP_SCHEME, AppConfig.AUTOMATION_DOMAIN_NAME, Utility.GetRequestParams(false));
        HttpManager.POST("avatar upload", url, form, (HttpManager.Request _Request) =>
        {
            if (!_Request.isSuccess)
            {
                Print.LogError("Avatar upload failed: " + _Request.error);
                return;
            }
            GameClient.instance.Send(new SaveAvatar(() => Print.Log("Avatar saved"), (string _Error) => Print.LogError("Avatar not saved: " + _Error), null));
        });
    }

    /// <summary>
    /// Opens the device's gallery; the chosen picture comes back to OnAvatarPicked.
    /// </summary>
    public void CreateAvatarPhoto()
    {
        using (AndroidJavaClass picker = new AndroidJavaClass(PHOTO_PICKER_CLASS))
        {
            picker.CallStatic("pickImage", gameObject.name, "OnAvatarPicked");
        }
    }

    /// <summary>
    /// Sent by the Java gallery with the chosen picture's path: the profile opens with it and
    /// uploads it.
    /// </summary>
    private void OnAvatarPicked(string _Path)
    {
        MenuProfile.Instantiate(_Path);
    }

    /// <summary>
    /// Finds where the device is and sends it to the server (UPDATELOCATION).
    /// </summary>
    public void UpdateLocation()
    {
        LocationManager.GetLocation((float _Latitude, float _Longitude) =>
        {
            GameClient.instance.Send(new SetLocation(_Latitude, _Longitude, () => Print.Log("Location updated"), (string _Error) => Print.LogError("Location not updated: " + _Error), null));
        }, () => Print.LogWarning("Location is not available"));
    }

    /// <summary>
    /// Turns the VIP skin on or off; the game restarts to show it.
    /// </summary>
    public void SwitchVipSkin()
    {
        Account.instance.EnableVipSkin = !Account.instance.EnableVipSkin;
        RestartApp();
    }

    /// <summary>
    /// Whether the player has _Amount chips. If not, a dialog (_TitleKey, _MessageKey) offers the
    /// chip store: buying opens it and calls _Failed(true); cancelling calls _Failed(false) and
    /// _Close.
    /// </summary>
    public bool IsEnoughChips(double _Amount, Action<bool> _Failed, string _TitleKey = "NOT_ENOUGH_CHIPS_TITLE", string _MessageKey = "NOT_ENOUGH_CHIPS_MESSAGE", Action _Close = null)
    {
        if (Account.instance.Info.RealAmount >= _Amount)
        {
            return true;
        }
        ShowNotEnough(UIStore.PageType.Chips, _TitleKey, _MessageKey, "DIALOG_CHIPS_BUY_CHIPS", _Failed, _Close);
        return false;
    }

    /// <summary>
    /// Whether the player has _Amount coins; if not, the same offer for the coin store.
    /// </summary>
    public bool IsEnoughCoins(double _Amount, Action<bool> _Failed)
    {
        if (Account.instance.Info.Gold >= _Amount)
        {
            return true;
        }
        ShowNotEnough(UIStore.PageType.Coins, "NOT_ENOUGH_COINS_TITLE", "NOT_ENOUGH_COINS_MESSAGE", "DIALOG_BUY_COINS", _Failed, null);
        return false;
    }

    private void ShowNotEnough(UIStore.PageType _Page, string _TitleKey, string _MessageKey, string _BuyKey, Action<bool> _Failed, Action _Close)
    {
        UIDialogText.Instantiate("NOT_ENOUGH_FUNDS", Language.Get(_TitleKey), Language.Get(_MessageKey),
            new UIContentButton[]
            {
                new UIContentButton()
                {
                    Text = Language.Get(_BuyKey),
                    Delegate = () =>
                    {
                        MenuStore.Instantiate(_Page);
                        if (_Failed != null)
                        {
                            _Failed(true);
                        }
                    },
                    HotKey = KeyCode.Return
                },
                new UIContentButton()
                {
                    Text = Language.Get("GENERAL_CANCEL"),
                    Delegate = () =>
                    {
                        if (_Failed != null)
                        {
                            _Failed(false);
                        }
                        if (_Close != null)
                        {
                            _Close();
                        }
                    },
                    HotKey = KeyCode.Escape
                },
            },
            false, UIPriority.Dialog, UIDialog.BehaviourType.HideIfHidden, false);
    }
}
