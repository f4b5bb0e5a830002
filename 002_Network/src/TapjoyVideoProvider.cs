/*
 * Adapts a Tapjoy event to the VideoProvider contract. RequestVideo stores the callbacks in the
 * base class, clears two flags, and sends a preloading event with this object as its listener. The
 * listener methods set those flags. SendEventSucceeded records whether content exists and fails
 * the request if not. ContentIsReady marks the content ready and reports success.
 * ContentDidDisappear reports the end of the video. ShowVideo plays the video only when both flags
 * are set.
 */
using System.Collections.Generic;
using UnityEngine;

public class TapjoyVideoProvider : VideoProvider, ITapjoyEvent
{
	private TapjoyEvent m_TapjoyEvent;
	private bool m_TapjoyContentAvailable;
	private bool m_TapjoyContentReady;

	public static bool IsSupport
	{
		get
		{
			return (!string.IsNullOrEmpty(AppConfig.TAPJOY_APP_ID)
				&& !string.IsNullOrEmpty(AppConfig.TAPJOY_APP_SECRET));
		}
	}

	#region VideoProvider implementation
	public override bool VideoAvailable
	{
		get
		{
			Print.Log(string.Format("Tapjoy content available: {0}, Tapjoy content ready: {1}", m_TapjoyContentAvailable, m_TapjoyContentReady));
			return m_TapjoyContentAvailable && m_TapjoyContentReady;
		}
	}

	public override string ProviderId
	{
		get
		{
			return "tapjoy";
		}
	}

	public override void RequestVideo(Dictionary<string, string> _Params, System.Action _OnSuccess, System.Action _OnFail)
	{
		// The base overload runs first so the callbacks are stored and VIDEO_REQUESTED is sent
		// before the event can call back.
		RequestVideo(_OnSuccess, _OnFail);

		string eventName = string.Empty;
		string eventParameter = string.Empty;

		// Missing keys leave the event name or parameter as empty strings.
		if (_Params.ContainsKey("event_name"))
		{
			eventName = _Params["event_name"];
		}

		if (_Params.ContainsKey("event_parameter"))
		{
			eventParameter = _Params["event_parameter"];
		}

		Print.Log(string.Format("Request tapjoy video event: {0}, parameter: {1}", eventName, eventParameter));

		// Clearing both flags keeps a previous event's state from making VideoAvailable true for
		// this request.
		m_TapjoyContentAvailable = false;
		m_TapjoyContentReady = false;
		m_TapjoyEvent = new TapjoyEvent(eventName, eventParameter, this);
		m_TapjoyEvent.EnablePreload(true);
		m_TapjoyEvent.Send();
	}

	public override void ShowVideo(System.Action _OnCompleteVideoOffeer)
	{
		// The base stores the completion callback, which ContentDidDisappear later invokes.
		base.ShowVideo(_OnCompleteVideoOffeer);

		// In the other two branches, only a log line is written and no callback is called.
		if (m_TapjoyContentAvailable)
		{
			if (m_TapjoyContentReady)
			{
				m_TapjoyEvent.Show();
				#pragma warning disable 0618
				SendStatus(VideoProvider.Status.VIDEO_PLAY_START);
				#pragma warning restore 0618
				Print.Log("Tapjoy show video");
			}
			else
			{
				Print.Log("Tapjoy content not finished downloading");
			}
		}
		else
		{
			Print.Log("No Tapjoy content available");
		}
	}
	#endregion

	public void SendEventSucceeded(TapjoyEvent _TapjoyEvent, bool _ContentIsAvailable)
	{
		Print.LogError(string.Format("Tapjoy send event succeded, content is avaialable: {0}", _ContentIsAvailable));
		m_TapjoyContentAvailable = _ContentIsAvailable;

		if (!m_TapjoyContentAvailable)
		{
			OnFailRequest_EventHandler();
		}
	}

	public void ContentIsReady(TapjoyEvent _TapjoyEvent, int _Status)
	{
		Print.Log(string.Format("Tapjoy content is ready with status {0}", _Status));
		// A status of 0 or less leaves the ready flag false and calls neither handler, so the
		// request stays pending.
		if (_Status >= 1)
		{
			m_TapjoyContentReady = true;
			OnSuccessRequest_EventHandler();
		}
	}

	public void ContentDidDisappear(TapjoyEvent _TapjoyEvent)
	{
		Print.Log("Tapjoy on complete videooffer");
		OnCompleteVideoOffer_EventHandler();
	}

	public void SendEventFailed(TapjoyEvent _TapjoyEvent, string _Error)
	{
		Print.Log(string.Format("Tapjoy send event failed: {0}", _Error));
		OnFailRequest_EventHandler();
	}

	public void ContentDidAppear(TapjoyEvent _TapjoyEvent)
	{
	}

    public void DidRequestAction(TapjoyEvent _TapjoyEvent, TapjoyEventRequest _Request)
    {
    }
}
