using System;
using Network.Packets;
using UnityEngine;

/// <summary>
/// Push notifications: after login the device registers with Google Cloud Messaging under the
/// project's sender id, and the token goes to the game server (SETPUSHTOKEN) with the project's
/// remote type. A device without the service gives no token, and nothing is sent.
/// </summary>
public static class RemoteNotificationManager
{
    public static bool IsSupport
    {
        get { return !string.IsNullOrEmpty(AppConfig.GCM_SENDER_ID); }
    }

    public static void StartRemoteNotifications()
    {
        if (!IsSupport)
            return;

        string token = RegisterDevice(AppConfig.GCM_SENDER_ID);
        if (string.IsNullOrEmpty(token))
        {
            Print.Log("No push token: the device has no push service");
            return;
        }

        GameClient.instance.Send(new SetPushToken(token, AppConfig.REMOTE_TYPE_ID,
            () => Account.instance.PushTokenType = PushTokenType.GCM,
            _Error => Print.LogError("SetPushToken failed: " + _Error)));
    }

    /// <summary>
    /// At logout the account no longer receives pushes on this device.
    /// </summary>
    public static void StopRemoteNotifications()
    {
        if (Account.instance != null)
            Account.instance.PushTokenType = PushTokenType.None;
    }

    /// <summary>
    /// GoogleCloudMessaging.getInstance(activity).register(senderId): the device's registration
    /// token, or null.
    /// </summary>
    private static string RegisterDevice(string _SenderID)
    {
        try
        {
            using (AndroidJavaObject activity = HWUtils.CurrentActivity)
            using (AndroidJavaClass gcmClass = new AndroidJavaClass("com.google.android.gms.gcm.GoogleCloudMessaging"))
            using (AndroidJavaObject gcm = gcmClass.CallStatic<AndroidJavaObject>("getInstance", activity))
            {
                return gcm == null ? null : gcm.Call<string>("register", new object[] { new string[] { _SenderID } });
            }
        }
        catch (Exception _Exception)
        {
            Print.LogException(_Exception);
            return null;
        }
    }
}
