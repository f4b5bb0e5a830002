using System;
using Promises;
using UnityEngine;

/// <summary>
/// Uploads screenshots to the screenshot host (RemoteConfig.ScreenshotUrl): the picture goes as
/// PNG in the form field "screenshot", and the host answers with the address of the stored
/// picture, which the promise gives.
/// </summary>
public class ScreenshotManager : MonoBehaviour
{
    public static ScreenshotManager instance = null;

    static ScreenshotManager()
    {
        PluginUtility.CreateSinglton<ScreenshotManager>();
    }

    private void Awake()
    {
        instance = this;
    }

    public Promise<string> UploadScreenshot(Texture2D _Screenshot)
    {
        Deferred<string> upload = new Deferred<string>();
        WWWForm form = new WWWForm();
        form.AddField("screenshot", Convert.ToBase64String(_Screenshot.EncodeToPNG()));
        HttpManager.POST("screenshot upload", RemoteConfig.ScreenshotUrl, form, (HttpManager.Request _Request) =>
        {
            string link = _Request.isSuccess ? (_Request.text ?? string.Empty).Trim() : string.Empty;
            if (link.Length > 0)
                upload.Success(link);
            else
                upload.Fail(_Request.isSuccess ? "empty answer" : _Request.error);
        });
        return upload;
    }
}
