// Stands in for the Tapjoy Unity plugin's events (TapjoyEvent, ITapjoyEvent, TapjoyEventRequest):
// an ad network with no content. Sending an event reports success with no content available, and
// showing one reports that the event failed.
using UnityEngine;

/// <summary>
/// Callbacks of a TapjoyEvent, one per step of its lifecycle.
/// </summary>
public interface ITapjoyEvent
{
    void SendEventSucceeded(TapjoyEvent _TapjoyEvent, bool _ContentIsAvailable);

    void SendEventFailed(TapjoyEvent _TapjoyEvent, string _Error);

    void ContentDidAppear(TapjoyEvent _TapjoyEvent);

    void ContentDidDisappear(TapjoyEvent _TapjoyEvent);

    void ContentIsReady(TapjoyEvent _TapjoyEvent, int _Status);

    void DidRequestAction(TapjoyEvent _TapjoyEvent, TapjoyEventRequest _Request);
}

/// <summary>
/// An action (currency, reward ...) the content asks the game to perform.
/// </summary>
public class TapjoyEventRequest
{
}

public class TapjoyEvent
{
    private readonly string m_Name;
    private readonly string m_Parameter;
    private readonly ITapjoyEvent m_Callback;
    private bool m_Preload;

    public TapjoyEvent(string _Name, string _Parameter, ITapjoyEvent _Callback)
    {
        m_Name = _Name;
        m_Parameter = _Parameter;
        m_Callback = _Callback;
    }

    public void EnablePreload(bool _Preload)
    {
        m_Preload = _Preload;
    }

    /// <summary>
    /// The event reaches the network, which has no content for it.
    /// </summary>
    public void Send()
    {
        Debug.Log("TapjoyEvent.Send " + m_Name + " (" + m_Parameter + "), preload " + m_Preload + ": no content");
        m_Callback.SendEventSucceeded(this, false);
    }

    /// <summary>
    /// There is no content to show, which is reported as a failure.
    /// </summary>
    public void Show()
    {
        Debug.Log("TapjoyEvent.Show " + m_Name + ": no content");
        m_Callback.SendEventFailed(this, "No content available");
    }
}
