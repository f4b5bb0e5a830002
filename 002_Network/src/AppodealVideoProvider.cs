/*
 * Wraps the Appodeal rewarded-video SDK behind the VideoProvider contract. Init registers this
 * object as the SDK's callback listener and turns auto-caching off, so each RequestVideo must
 * explicitly cache an ad. SDK callbacks only enqueue work under a lock, and Update drains that
 * queue, so the handlers and base events run on whichever thread calls Update. A finished callback
 * marks the view as watched, and the later close callback reports VIDEO_PLAY_FAILS only when that
 * mark is missing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;

public class AppodealVideoProvider : VideoProvider, IRewardedVideoAdListener
{
	private bool m_Inited;
	private object m_ActionsQueueLock = new object();
	private Queue<Action> m_ActionsQueue = new Queue<Action>();
	/// <summary>
	/// Set by the finished handler and cleared by ShowVideo and by the close handler, so each show
	/// starts unwatched.
	/// </summary>
	private bool m_VideoSuccefullyWatched;

	/// <summary>
	/// Starts with an empty handler, so raising it with no subscribers does not throw.
	/// </summary>
	public event Action<string> NativeExceptionReceived = delegate(string str){};

	public static bool IsSupport { get { return (!string.IsNullOrEmpty(AppConfig.APPODEAL_APP_KEY)); } }
	public override string ProviderId { get { return "appodeal"; } }

	/// <summary>
	/// Any exception from the native call is reported through NativeExceptionReceived and treated
	/// as no video.
	/// </summary>
	public override bool VideoAvailable
	{
		get
		{
			bool result;
			try
			{
				result = Appodeal.isLoaded(Appodeal.REWARDED_VIDEO);
			}
			catch (Exception ex)
			{
				NativeExceptionReceived(ex.Message);
				result = false;
			}
			Print.Log("Appodeal video offers avialable: " + result);
			return result;
		}
	}

	public void Init (string _AppKey, string _UserID)
	{
		m_Inited = true;
		try
		{
			UserSettings settings = new UserSettings ();
			settings.setUserId (_UserID);
			Appodeal.disableLocationPermissionCheck ();
			Appodeal.setRewardedVideoCallbacks (this);
			// With auto-cache off, an ad is loaded only when RequestVideo calls cache.
			Appodeal.setAutoCache (Appodeal.REWARDED_VIDEO , false);
			Appodeal.initialize (_AppKey, Appodeal.REWARDED_VIDEO);
		}
		catch (Exception ex)
		{
			NativeExceptionReceived (ex.Message);
		}
	}

	public override void Update ()
	{
		lock(m_ActionsQueueLock)
		{
			// Actions run in arrival order; a callback that arrives during the drain waits on the
			// lock until the drain ends.
			while(m_ActionsQueue.Count > 0)
			{
				m_ActionsQueue.Dequeue()();
			}
		}
	}

	public override void RequestVideo (Dictionary<string, string> _Params, Action _OnSuccess, Action _OnFail)
	{
		// Before Init, or after Uninitialize, the request is dropped without passing the callbacks
		// to the base overload.
		if (!m_Inited)
		{
			return;
		}
		RequestVideo (_OnSuccess, _OnFail);
		Print.Log ("Request Appodeal video");
		try
		{
			Appodeal.cache (Appodeal.REWARDED_VIDEO);
		}
		catch (Exception ex)
		{
			NativeExceptionReceived (ex.Message);
		}
	}

	public override void ShowVideo (Action _OnCompleteVideoOffer)
	{
		if (!m_Inited)
		{
			return;
		}
		m_VideoSuccefullyWatched = false;
		base.ShowVideo (_OnCompleteVideoOffer);
		// Availability is checked through the SDK at show time; with nothing loaded this only logs
		// and sends no failure status.
		if (VideoAvailable)
		{
			Print.Log ("Show Appodeal video");
			SendStatus (VideoProvider.Status.VIDEO_PLAY_START);
			try
			{
				Appodeal.show (Appodeal.REWARDED_VIDEO);
			}
			catch (Exception ex)
			{
				NativeExceptionReceived (ex.Message);
			}
		}
		else
		{
			Print.Log ("No Appodeal offers are currently available");
		}
	}

	public override void Uninitialize ()
	{
		base.Uninitialize ();
		// Clearing the flag makes every handler below ignore callbacks that are still queued or
		// that arrive later.
		m_Inited = false;
	}

	public void onRewardedVideoLoaded()
	{
		SendActionToMainThread(RewardedVideoLoaded);
	}

	public void onRewardedVideoFailedToLoad()
	{
		SendActionToMainThread(RewardedVideoFailedToLoad);
	}

	public void onRewardedVideoShown()
	{
		SendActionToMainThread(RewardedVideoShown);
	}

	/// <summary>
	/// amount and name are captured by the delegate, so these values reach the main-thread handler.
	/// </summary>
	public void onRewardedVideoFinished(int amount, string name)
	{
		SendActionToMainThread(delegate() { RewardedVideoFinished(amount, name); });
	}

	public void onRewardedVideoClosed()
	{
		SendActionToMainThread(RewardedVideoClosed);
	}

	private void RewardedVideoLoaded()
	{
		if (!m_Inited)
		{
			return;
		}
		Print.Log ("Appodeal offers available: true");
		OnSuccessRequest_EventHandler ();
	}

	private void RewardedVideoFailedToLoad()
	{
		if (!m_Inited)
		{
			return;
		}
		Print.Log ("Appodeal offers available: false");
		OnFailRequest_EventHandler ();
	}

	private void RewardedVideoShown()
	{
		if (!m_Inited)
		{
			return;
		}
	}

	private void RewardedVideoFinished(int amount, string name)
	{
		if (!m_Inited)
		{
			return;
		}
		Print.Log ("Appodeal offer video was watched successfully");
		m_VideoSuccefullyWatched = true;
		OnCompleteVideoOffer_EventHandler ();
	}

	private void RewardedVideoClosed()
	{
		if (!m_Inited)
		{
			return;
		}
		if (!m_VideoSuccefullyWatched)
		{
			Print.Log ("Appodeal offer video was closed before finished");
			SendStatus (VideoProvider.Status.VIDEO_PLAY_FAILS);
		}
		m_VideoSuccefullyWatched = false;
	}

	/// <summary>
	/// Only enqueues; nothing runs until the next Update.
	/// </summary>
	private void SendActionToMainThread(Action _Action)
	{
		lock(m_ActionsQueueLock)
		{
			m_ActionsQueue.Enqueue(_Action);
		}
	}
}
