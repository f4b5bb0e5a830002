/*
 * Records player complaints as per-player sets of bit flags and posts each complaint to a support
 * web endpoint. Complain merges the new flags into the stored set for the player's ID and then
 * calls SendComplaint. SendComplaint picks the first set type in the order Avatar, Status, Behave,
 * Trading, and starts a coroutine for it. The coroutine shows the processing UI, waits for the
 * game client to connect, and posts a form. When the response arrives, it runs the caller's
 * callback and removes the processing UI. HasComplaint reads the stored flags, and Uninitialize
 * forgets them all.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;


public class ComplaintManager : MonoBehaviour
{
	/********************************************************************/
	[Flags]
	public enum ComplaintType
	{
		None    = 0,
		Avatar  = 1 << 0,
		Status  = 1 << 1,
		Behave  = 1 << 2,
		Trading = 1 << 3,
	}


	/********************************************************************/
	public static ComplaintManager instance = null;

	/// <summary>
	/// Keyed by player ID. Flags are only ever OR-ed in, so they build up until Uninitialize clears
	/// the whole dictionary.
	/// </summary>
	private Dictionary<ulong, ComplaintType> m_Complaints = new Dictionary<ulong, ComplaintType>();


	/********************************************************************/
	static ComplaintManager()
	{
		// Runs once, before the type is first used. The static instance field itself is assigned
		// in Awake.
		PluginUtility.CreateSinglton<ComplaintManager>();
	}


	/********************************************************************/
	public void Complain(PlayerInfo _PlayerInfo, ComplaintType _Complaint, Action _Done = null)
	{
		if (m_Complaints.ContainsKey(_PlayerInfo.ID))
		{
			// Example: an Avatar complaint followed by a Status complaint leaves Avatar | Status
			// (value 3) stored.
			m_Complaints[_PlayerInfo.ID] |= _Complaint;
		}
		else
		{
			m_Complaints.Add(_PlayerInfo.ID, _Complaint);
		}

		SendComplaint(_PlayerInfo, _Complaint, _Done);
	}

	public bool HasComplaint(ulong _ID, ComplaintType _Complaint)
	{
		if (m_Complaints.ContainsKey(_ID))
			return (m_Complaints[_ID] & _Complaint) == _Complaint;

		return false;
	}

	public void Uninitialize()
	{
		m_Complaints.Clear();
	}


	/********************************************************************/
	private void Awake()
	{
		instance = this;
	}


	/********************************************************************/
	private void SendComplaint(PlayerInfo _PlayerInfo, ComplaintType _Complaint, Action _Done = null)
	{
		// Only one request is sent per call. If several flags are combined, the first in this
		// chain wins, so Avatar | Status posts only the avatar report.
		if ((_Complaint & ComplaintType.Avatar) == ComplaintType.Avatar)
		{
			StartCoroutine(SendCoroutine("Avatar", _PlayerInfo.ID.ToString(), _PlayerInfo.Avatar, null, _Done, string.Format(AppConfig.DEFAULT_HTTP_SCHEME + "{0}/client/report/avatar", AppConfig.SUPPORT_DOMAIN_NAME)));
		}
		else if ((_Complaint & ComplaintType.Status) == ComplaintType.Status)
		{
			StartCoroutine(SendCoroutine("Status", _PlayerInfo.ID.ToString(), null, _PlayerInfo.Status, _Done, string.Format(AppConfig.DEFAULT_HTTP_SCHEME + "{0}/client/report/status", AppConfig.SUPPORT_DOMAIN_NAME)));
		}
		else if ((_Complaint & ComplaintType.Behave) == ComplaintType.Behave)
		{
			StartCoroutine(SendCoroutine("Behave", _PlayerInfo.ID.ToString(), null, null, _Done, string.Format(AppConfig.DEFAULT_HTTP_SCHEME + "{0}/client/report/chat", AppConfig.SUPPORT_DOMAIN_NAME)));
		}
		else if ((_Complaint & ComplaintType.Trading) == ComplaintType.Trading)
		{
			StartCoroutine(SendCoroutine("Trading", _PlayerInfo.ID.ToString(), null, null, _Done, string.Format(AppConfig.DEFAULT_HTTP_SCHEME + "{0}/client/report/trade", AppConfig.SUPPORT_DOMAIN_NAME)));
		}
		else
		{
			// Reached for None. The callback runs at once and no request is made.
			if (_Done != null)
			{
				_Done();
			}
		}
	}

	private IEnumerator SendCoroutine(string _Topic, string _DisturberId, string _Avatar, string _Status, Action _Done, string _Path)
	{
		// The processing UI appears before the wait, and it is removed only in the POST callback.
		UIProcessing.Instantiate();

		// Wait until the server is available before sending
		do
		{
			// A do-while always waits at least one frame, even when the client is already
			// connected.
			yield return new WaitForEndOfFrame();
		} while (!GameClient.instance.IsConnected);

		
		WWWForm form = new WWWForm();
		form.AddField("token", Account.instance.AuthToken);
		form.AddField("account_id", Account.instance.ID.ToString());
		form.AddField("topic", _Topic);
		form.AddField("project", HWUtils.getBundleDisplayName());

		// Null or empty values are left out of the form rather than sent as empty fields.
		if (!string.IsNullOrEmpty(_DisturberId))
		{
			form.AddField("disturber_id", _DisturberId);
		}

		if (!string.IsNullOrEmpty(_Status))
		{
			form.AddField("disturber_status", _Status);
		}

		if (!string.IsNullOrEmpty(_Avatar))
		{
			form.AddField("disturber_avatar", _Avatar);
		}

		HttpManager.POST("complaint sender", _Path, form, (HttpManager.Request www) =>
		{
			if (_Done != null)
			{
				_Done();
			}
			
			UIProcessing.DestroyInstance();
		});
	}
}
