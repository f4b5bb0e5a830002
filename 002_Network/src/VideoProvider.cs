/*
 * Abstract base for video ad providers that keeps request and completion callbacks and reports
 * each status change to metrics and statistics. A subclass calls the protected RequestVideo to
 * store the success and fail callbacks, then later calls one of the success or fail handlers. Each
 * of those handlers clears both callbacks, so one request's callbacks run at most once. The
 * completion callback set by ShowVideo is not cleared, so each completion event invokes it again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class VideoProvider
{
	private System.Action m_OnSuccessRequest;
	private System.Action m_OnFailRequest;
	private System.Action m_OnCompleteVideoOffer;

	public abstract string ProviderId { get; }

	protected Dictionary<string, string> RequestParameters { get; private set; }

	public abstract bool VideoAvailable { get; }

	public enum Status
	{
		VIDEO_REQUESTED,
		VIDEO_REQUEST_SUCCESS,
		VIDEO_REQUEST_FAIL,
		VIDEO_PLAY_START,
		VIDEO_PLAY_FINISH,
		VIDEO_PLAY_FAILS
	}

	public virtual void ShowVideo(System.Action _OnCompleteVideoOffer)
	{
		m_OnCompleteVideoOffer = _OnCompleteVideoOffer;
	}

	public abstract void RequestVideo(Dictionary<string, string> _Params, System.Action _OnSuccess, System.Action _OnFail);

	public virtual void Uninitialize()
	{}

	public virtual void Update()
	{}

	protected void OnCompleteVideoOffer_EventHandler()
	{
		#pragma warning disable 0618
		SendStatus(VideoProvider.Status.VIDEO_PLAY_FINISH);
		#pragma warning restore 0618
		if (m_OnCompleteVideoOffer != null)
		{
			m_OnCompleteVideoOffer();
		}
		else
		{
			Print.Log("OnCompleteVideoOffer for " + ProviderId + " is empty");
		}
	}

	protected void OnSuccessRequest_EventHandler()
	{
		#pragma warning disable 0618
		SendStatus(VideoProvider.Status.VIDEO_REQUEST_SUCCESS);
		#pragma warning restore 0618
		if (m_OnSuccessRequest != null)
		{
			m_OnSuccessRequest();
		}

		// Both callbacks are cleared so a later failure for the same request cannot also fire.
		m_OnFailRequest = null;
		m_OnSuccessRequest = null;
	}

	protected void OnFailRequest_EventHandler()
	{
		#pragma warning disable 0618
		SendStatus(VideoProvider.Status.VIDEO_REQUEST_FAIL);
		#pragma warning restore 0618
		if (m_OnFailRequest != null)
		{
			m_OnFailRequest();
		}

		m_OnFailRequest = null;
		m_OnSuccessRequest = null;
	}

	protected void RequestVideo( System.Action _OnSuccess, System.Action _OnFail )
	{
		#pragma warning disable 0618
		SendStatus(VideoProvider.Status.VIDEO_REQUESTED);
		#pragma warning restore 0618
		m_OnSuccessRequest = _OnSuccess;
		m_OnFailRequest = _OnFail;
	}

	[Obsolete("This method doesnt log near the screen.")]
	protected void SendStatus(VideoProvider.Status _Status)
	{
		// ulong.MaxValue is treated as "no ID" and replaced by Account.LastUID.
		ulong _UID = Account.instance != null ? Account.instance.ID : Account.LastUID;
		if (_UID == ulong.MaxValue)
		{
			_UID = Account.LastUID;
		}
		// Each Status name must match a MetricsEventType member name, or Enum.Parse throws. For
		// example, VIDEO_PLAY_START maps to MetricsEventType.VIDEO_PLAY_START.
		MetricsEventType _EventType = (MetricsEventType)Enum.Parse(typeof(MetricsEventType), _Status.ToString());
		MetricsManager.instance.Send(_EventType, new Dictionary<string, string>() { { "provider_id", WWW.EscapeURL(ProviderId) } });
		StatisticManager.LogVideoOfferEvent(_Status, ProviderId);
	}
}
