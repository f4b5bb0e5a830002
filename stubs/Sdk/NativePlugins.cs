// Stands in for the small native Android plugins (Prime31's EtceteraAndroid email composer, the
// NativeDialogController alert, PhotoPicker's image shrinking, SpeechKit's speech recognition) as a
// device without those services answers: each call is logged with Debug.Log; no composer, alert
// or recogniser appears, so no callback follows, and PhotoPicker hands back the image unshrunk.
using System;
using UnityEngine;

public static class EtceteraAndroid
{
    public static void showEmailComposer(string _ToAddress, string _Subject, string _Text, bool _IsHTML, string _AttachmentFilePath)
    {
        Debug.Log("EtceteraAndroid.showEmailComposer to '" + _ToAddress + "' subject '" + _Subject + "' attachment '" + _AttachmentFilePath + "': no email app");
    }
}

public static class NativeDialogController
{
    /// <summary>
    /// Raised when the user dismisses an alert without a button.
    /// </summary>
    public static event Action alertCancelledEvent;
    /// <summary>
    /// Raised with the label of the button the user taps.
    /// </summary>
    public static event Action<string> alertButtonClickedEvent;

    public static void ShowAlert(string _Title, string _Message, string _Button)
    {
        Debug.Log("NativeDialogController.ShowAlert [" + _Title + "] " + _Message + " [" + _Button + "]: no native dialogs");
    }
}

public static class PhotoPicker
{
    /// <summary>
    /// Returns the path of the image to upload; the stand-in cannot scale it and returns _Path itself.
    /// </summary>
    public static string shrinkImage(string _Path, int _Width, int _Height)
    {
        Debug.Log("PhotoPicker.shrinkImage " + _Path + " to " + _Width + "x" + _Height + ": left as it is");
        return _Path;
    }
}

public static class SpeechKit
{
    public static void start()
    {
        Debug.Log("SpeechKit.start: no speech recognition");
    }

    public static void stop()
    {
        Debug.Log("SpeechKit.stop");
    }

    public static void cancel()
    {
        Debug.Log("SpeechKit.cancel");
    }
}
