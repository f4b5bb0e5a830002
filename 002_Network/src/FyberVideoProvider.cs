/*
 * Adapts the SponsorPay plugin's Brand Engage video offers to the VideoProvider contract. The
 * constructor subscribes three plugin events, and Uninitialize removes the same three.
 * RequestVideo clears the cached availability and asks for offers; the response or error event
 * then sets it again and calls the base success or fail handler. ShowVideo starts playback only
 * when the last response reported offers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SponsorPay;

public class FyberVideoProvider : VideoProvider
{
	private SponsorPayPlugin m_FyberPlugin;
	/// <summary>
	/// Updated only by RequestVideo and the two response events; VideoAvailable returns it without
	/// asking the plugin.
	/// </summary>
	private bool m_OffersAvailable;

	public static bool IsSupport { get { return (!string.IsNullOrEmpty(AppConfig.FYBER_APP_ID) && !string.IsNullOrEmpty(AppConfig.FYBER_SECURITY_TOKEN)); } }

    public FyberVideoProvider(SponsorPayPlugin _FyberPlugin)
    {
		m_FyberPlugin = _FyberPlugin;
		if (m_FyberPlugin == null)
        {
			Print.Log("Fyber plugin is null");
			return;
		}
		m_FyberPlugin.OnBrandEngageRequestResponseReceived += OnSPBrandEngageResponseReceived;
		m_FyberPlugin.OnBrandEngageRequestErrorReceived += OnSPBrandEngageErrorReceived;
		m_FyberPlugin.OnBrandEngageResultReceived += OnMBEResultReceived;
	}

    public override string ProviderId { get { return "fyber"; } }

    public override bool VideoAvailable
	{
		get
        {
			Print.Log(string.Format("Fyber offers avialable: {0}", m_OffersAvailable));
			return m_OffersAvailable;
		}
	}

    public override void RequestVideo(Dictionary<string, string> _Params, Action _OnSuccess, Action _OnFail)
    {
        RequestVideo(_OnSuccess, _OnFail);
		Print.Log ("Request Fyber video");
		// Cleared first, so a show attempted before the answer arrives finds nothing available.
		m_OffersAvailable = false;
		string curr_id = string.Empty;
		// _Params must not be null; a missing currency_id is sent as an empty string.
		if (_Params.ContainsKey("currency_id"))
		{
			curr_id = _Params["currency_id"];
		}
		m_FyberPlugin.RequestBrandEngageOffers(curr_id, false);
	}

	public override void ShowVideo (Action _OnCompleteVideoOffer)
	{
		base.ShowVideo (_OnCompleteVideoOffer);
		if (m_OffersAvailable) 
		{
			Print.Log ("Fyber show video");
			SendStatus (VideoProvider.Status.VIDEO_PLAY_START);
			m_FyberPlugin.StartBrandEngage();
		} 
		else 
		{
			Print.Log ("No fyber offers are currently available");
		}
	}

    public override void Uninitialize()
    {
        base.Uninitialize();
        // Needs a non-null plugin, since the handlers are removed without a check.
        m_FyberPlugin.OnBrandEngageRequestResponseReceived -= OnSPBrandEngageResponseReceived;
        m_FyberPlugin.OnBrandEngageRequestErrorReceived -= OnSPBrandEngageErrorReceived;
        m_FyberPlugin.OnBrandEngageResultReceived -= OnMBEResultReceived;
    }

	public void OnSPBrandEngageResponseReceived(bool _OffersAvailable) 
	{
		m_OffersAvailable = _OffersAvailable;
		Print.Log(string.Format("Fyber offers available: {0}", m_OffersAvailable));
		if (!m_OffersAvailable) 
		{
			OnFailRequest_EventHandler ();
		} 
		else 
		{
			OnSuccessRequest_EventHandler ();
		}
	}

	public void OnSPBrandEngageErrorReceived(string _Message) 
	{
		Print.Log(string.Format("Fyber error received: {0}", _Message));
		m_OffersAvailable = false;
		OnFailRequest_EventHandler ();
	}

	public void OnMBEResultReceived(string _Message)
	{
		Print.Log(string.Format("Fyber on complete videooffer. Result {0}", _Message));
		// The complete handler runs for every result; CLOSE_ABORTED and ERROR also send
		// VIDEO_PLAY_FAILS afterwards.
		OnCompleteVideoOffer_EventHandler ();
		if (_Message == "CLOSE_ABORTED" || _Message == "ERROR") 
		{
			SendStatus (VideoProvider.Status.VIDEO_PLAY_FAILS);
		}
	}
}
