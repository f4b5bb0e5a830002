using System;
using UnityEngine;

/// <summary>
/// Voice input for chat and message replies. Begin starts one recognition (a Recognizer); the
/// speech plugin reports back by messages to this object (recording started and done, the text
/// recognized or an error), which are handed to the running recognizer. Only one runs at a time.
/// </summary>
public class SpeechManager : MonoBehaviour
{
    public static SpeechManager instance = null;

    private Recognizer m_Current = null;

    static SpeechManager()
    {
        PluginUtility.CreateSinglton<SpeechManager>();
    }

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The speech plugin exists on the device build only.
    /// </summary>
    public bool IsAvailable()
    {
        return Application.platform == RuntimePlatform.Android;
    }

    /// <summary>
    /// Cancels a recognition still running and starts a new one; _Success gets the recognized
    /// text, _Failed the plugin's error.
    /// </summary>
    public Recognizer Begin(Action<string> _Success, Action<string> _Failed = null)
    {
        if (m_Current != null)
        {
            m_Current.Cancel();
            m_Current.Remove();
        }
        m_Current = Recognizer.Instantiate(_Success, _Failed);
        m_Current.StartRecognize();
        return m_Current;
    }

    /// <summary>
    /// Plugin message: the microphone records.
    /// </summary>
    public void OnRecordingBegin(string _Unused)
    {
        if (m_Current != null)
            m_Current.Status = Recognizer.State.Recording;
    }

    /// <summary>
    /// Plugin message: recording ended, the speech is being recognized.
    /// </summary>
    public void OnRecordingDone(string _Unused)
    {
        if (m_Current != null)
            m_Current.Status = Recognizer.State.Procissing;
    }

    /// <summary>
    /// Plugin message: the text recognized (empty when nothing was understood).
    /// </summary>
    public void OnRecognitionResult(string _Text)
    {
        Recognizer recognizer = Finish();
        if (recognizer != null && recognizer.Success != null)
            recognizer.Success(_Text);
    }

    /// <summary>
    /// Plugin message: recognition failed or was cancelled.
    /// </summary>
    public void OnRecognitionError(string _Error)
    {
        Recognizer recognizer = Finish();
        if (recognizer != null && recognizer.Failed != null)
            recognizer.Failed(_Error);
    }

    private Recognizer Finish()
    {
        Recognizer recognizer = m_Current;
        m_Current = null;
        if (recognizer != null)
        {
            recognizer.Status = Recognizer.State.Idle;
            recognizer.Remove();
        }
        return recognizer;
    }
}
