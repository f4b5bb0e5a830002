/*
 * Bridges Unity code to a static Java class on Android. Each public request starts a coroutine
 * that resets that request's static result slots, calls one static Java method, and then polls
 * every frame. The public Invoke methods each take a single string and fill those slots; once a
 * slot is set, the coroutine runs the matching success or fail callback. If success and failure
 * are both set, a warning is logged and both callbacks still run. InstallTango defers its callback
 * until the app resumes, and OnApplicationQuit stops the Java side.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class TangoController : MonoBehaviour
{
	public static TangoController Instance { get; private set; }
	
	/// <summary>
	/// Result slots are filled by the Invoke methods and polled by the Wait coroutines. Because
	/// they are static, only one request of each kind is tracked at a time.
	/// </summary>
	private static bool m_InitSuccess = false;
	private static bool m_InitFail = false;
	
	private static TangoProfile[] m_GetFriendsSuccess = null;
	private static string m_GetFriendsFail = null;

	private static string m_AuthSuccess = null;
	private static string m_AuthFail = null;

	private static string m_GetTokenSuccess = null;
	private static string m_GetTokenFail = null;

	private static TangoProfile m_GetProfileSuccess = null;
	private static string m_GetProfileFail = null;
	
	private static bool m_InviteSuccess = false;
	private static string m_InviteFail = null;

	/// <summary>
	/// Callbacks queued by InstallTango and fired together on the next resume.
	/// </summary>
	private static event System.Action m_InstallAttempted;
	private static AndroidJavaClass m_Tango = null;
	
	/// <summary>
	/// Runs once before the type is first used and hands singleton creation to PluginUtility.
	/// </summary>
	static TangoController()
	{
		PluginUtility.CreateSinglton<TangoController>();
	}

	void Awake()
	{
		Instance = this;
	}

	#region Invokes
	public void InvokeGetFriendsSuccess(string _Friends)
	{
		Print.Log("InvokeGetFriendsSuccess " + _Friends);

		// Expects a JSON object with a Friends array. An entry that throws while parsing is logged
		// and skipped, so the stored array can be shorter than the input, or empty, and it still
		// ends the wait.
		IDictionary friendsObj = MiniJSON.Deserialize(_Friends) as IDictionary;
		IList friendsArr = friendsObj["Friends"] as IList;

		var friends = new List<TangoProfile>();
		foreach (IDictionary friendData in friendsArr)
		{
			TangoProfile friend = null;

			try
			{
				friend = new TangoProfile(friendData);
			}
			catch (System.Exception ex)
			{
				friend = null;
				Print.LogError("Cant parse profile data " + ex.ToString());
			}
			
			if(friend != null)
			{
				friends.Add(friend);
			}
		}
		
		m_GetFriendsSuccess = friends.ToArray();
	}

	public void InvokeGetFriendsFail(string _Error)
	{
		Print.LogError("Tango.InvokeGetFriendsFail " + _Error);
		m_GetFriendsFail = _Error;
	}

	public void InvokeAuthSuccess(string _Token)
	{
		Print.Log("Tango.InvokeAuthSuccess");
		m_AuthSuccess = _Token;
	}

	public void InvokeAuthFail(string _Error)
	{
		Print.Log("Tango.InvokeAuthFail " + _Error);
		m_AuthFail = _Error;
		// Clearing the token keeps WaitAuth from seeing success and failure at the same time.
		m_AuthSuccess = null;
	}

	public void InvokeGetTokenSuccess(string _Token)
	{
		Print.Log("Tango.InvokeGetTokenSuccess");
		m_GetTokenSuccess = _Token;
	}

	public void InvokeGetTokenFail(string _Error)
	{
		Print.Log("Tango.InvokeGetTokenFail " + _Error);
		m_GetTokenFail = _Error;
	}

	public void InvokeGetProfileSuccess(string _Profile)
	{
		Print.Log("InvokeGetProfileSuccess " + _Profile);

		// A profile that fails to parse is reported as a failure instead, so the GetProfile waiter
		// still finishes.
		try
		{
			m_GetProfileSuccess = new TangoProfile(_Profile);
		}
		catch(System.Exception)
		{
			m_GetProfileSuccess = null;
			InvokeGetProfileFail("Cant parse profile data from: " + _Profile);
		}
	}

	public void InvokeGetProfileFail(string _Error)
	{
		Print.Log("InvokeGetProfileFail " + _Error);
		m_GetProfileFail = _Error;
	}

	public void InvokeInviteSuccess(string _Unused)
	{
		Print.Log("Tango.InvokeInviteSuccess");
		m_InviteSuccess = true;
	}

	public void InvokeInviteFail(string _Error)
	{
		Print.Log("Tango.InvokeInviteFail " + _Error);
		m_InviteFail = _Error;
	}

	/// <summary>
	/// The argument is ignored; only the flag matters to WaitInit.
	/// </summary>
	public void InvokeInitSuccess(string _Unused)
	{
		m_InitSuccess = true;
	}

	public void InvokeInitFail(string _Unused)
	{
		m_InitFail = true;
	}
	#endregion

	#region TangoJavaCalls
	private static AndroidJavaClass Tango 
	{ 
		get
		{ 
			// Creates the Java class wrapper on first use and reuses it afterwards.
			return m_Tango = m_Tango ?? new AndroidJavaClass("com.casino.tango.Tango"); 
		}
	}
	#endregion

	#region TangoFunctions
	public void Invite(string[] _Accounts, string _Title, string _Text, string _LinkText, string _Redeem, System.Action<string> _Success, System.Action<string> _Fail)
	{
		StartCoroutine(WaitInvite(_Accounts, _Title, _Text, _LinkText, _Redeem, _Success, _Fail));
	}

	public void Init(string appId, string urlScheme, System.Action _Success, System.Action _Fail)
	{
		Print.Log("Tango.Init");
		StartCoroutine(WaitInit(appId, urlScheme, _Success, _Fail));
	}
	
	public void HandleOpenUrl()
	{
		Print.Log("Tango.HandleOpenUrl");
	}

	public void Auth(System.Action<string> _Success, System.Action<string> _Fail)
	{
		Print.Log("Tango.Auth");
		StartCoroutine(WaitAuth(_Success, _Fail));
	}

	public void GetToken(System.Action<string> _Success, System.Action<string> _Fail)
	{
		Print.Log("Tango.GetToken");
		StartCoroutine(WaitGetToken(_Success, _Fail));
	}

	public void GetFriends(System.Action<TangoProfile[]> _Success, System.Action<string> _Fail)
	{
		Print.Log("Tango.GetFriends");
		StartCoroutine(WaitGetFriends(_Success, _Fail));
	}

	public void GetProfile(System.Action<TangoProfile> _Success, System.Action<string> _Fail)
	{
		Print.Log("Tango.GetProfile");
		StartCoroutine(WaitGetProfile(_Success, _Fail));
	}

	/// <summary>
	/// The Java call starts the install. The callback runs later, from OnApplicationPause, when the
	/// app resumes.
	/// </summary>
	public void InstallTango(System.Action _Attempted)
	{
		Print.Log("Tango.InstallTango");
		Tango.CallStatic("installTango");
		m_InstallAttempted += _Attempted;
	}
	
	public bool GetInstalled()
	{
		Print.Log("Tango.GetInstalled");
		// Blocks for the Java result instead of using a coroutine.
		return Tango.CallStatic<bool>("getInstalled");
	}
	#endregion

	#region Waits
	private IEnumerator WaitInit(string appId, string urlScheme, System.Action _Success, System.Action _Fail)
	{
		m_InitSuccess = false;
		m_InitFail = false;

		Tango.CallStatic("start");

		// Polls once per frame until an Invoke method sets one of the two flags.
		while(!m_InitSuccess && !m_InitFail)
			yield return null;

		if(m_InitSuccess && _Success != null)
			_Success();

		if(m_InitFail && _Fail != null)
			_Fail();
	}

	private IEnumerator WaitInvite(string[] _Accounts, string _Title, string _Text, string _LinkText, string _Redeem, System.Action<string> _Success, System.Action<string> _Fail)
	{
		m_InviteSuccess = false;
		m_InviteFail = null;

		// With no accounts, success is recorded synchronously and no Java call is made. The loop
		// below then exits on its first check without yielding.
		if(_Accounts == null || _Accounts.Length == 0)
			InvokeInviteSuccess(string.Empty);
		else
			Tango.CallStatic("inviteFriends", _Accounts, _Title, _Text, _LinkText, _Redeem);

		while(!m_InviteSuccess && m_InviteFail == null)
			yield return null;

		// When both slots are set, only a warning is logged; the success and fail callbacks then
		// both run.
		if(m_InviteSuccess && m_InviteFail != null)
			AlertBothConditions("INVITE");

		if(m_InviteSuccess && _Success != null)
			_Success(string.Empty);
		
		if(m_InviteFail != null && _Fail != null)
			_Fail(m_InviteFail);
	}

	private IEnumerator WaitGetFriends(System.Action<TangoProfile[]> _Success, System.Action<string> _Fail)
	{
		m_GetFriendsSuccess = null;
		m_GetFriendsFail = null;

		Tango.CallStatic("getFriends");

		while(m_GetFriendsSuccess == null && m_GetFriendsFail == null)
			yield return null;

		if(m_GetFriendsSuccess != null && m_GetFriendsFail != null)
			AlertBothConditions("GET_FRIENDS");

		if(m_GetFriendsSuccess != null && _Success != null)
			_Success(m_GetFriendsSuccess);
		
		if(m_GetFriendsFail != null && _Fail != null)
			_Fail(m_GetFriendsFail);
	}

	private IEnumerator WaitAuth(System.Action<string> _Success, System.Action<string> _Fail)
	{
		m_AuthSuccess = null;
		m_AuthFail = null;

		Tango.CallStatic("auth");

		// An empty token does not count as success, so the wait continues until a non-empty token
		// or an error arrives.
		while(string.IsNullOrEmpty(m_AuthSuccess) && m_AuthFail == null)
			yield return null;

		if(!string.IsNullOrEmpty(m_AuthSuccess) && m_AuthFail != null)
			AlertBothConditions("AUTH");

		if(!string.IsNullOrEmpty(m_AuthSuccess) && _Success != null)
			_Success(m_AuthSuccess);
		
		if(m_AuthFail != null && _Fail != null)
			_Fail(m_AuthFail);
	}

	private IEnumerator WaitGetToken(System.Action<string> _Success, System.Action<string> _Fail)
	{
		m_GetTokenSuccess = null;
		m_GetTokenFail = null;
		
		Tango.CallStatic("getToken");
		
		while(m_GetTokenSuccess == null && m_GetTokenFail == null)
			yield return null;
		
		if(m_GetTokenSuccess != null && m_GetTokenFail != null)
			AlertBothConditions("GET_TOKEN");
		
		if(m_GetTokenSuccess != null && _Success != null)
		{
			// The success payload is JSON, and only its Token field is passed on; for example,
			// {"Token":"abc"} yields abc.
			JsonData data = LitJson.JsonMapper.ToObject(m_GetTokenSuccess);
			_Success(data["Token"].ToString());
		}
		
		if(m_GetTokenFail != null && _Fail != null)
			_Fail(m_GetTokenFail);
	}

	private IEnumerator WaitGetProfile(System.Action<TangoProfile> _Success, System.Action<string> _Fail)
	{
		m_GetProfileSuccess = null;
		m_GetProfileFail = null;

		Tango.CallStatic("getProfile");

		while(m_GetProfileSuccess == null && m_GetProfileFail == null)
			yield return null;

		if(m_GetProfileSuccess != null && m_GetProfileFail != null)
			AlertBothConditions("GET_PROFILE");

		if(m_GetProfileSuccess != null && _Success != null)
			_Success(m_GetProfileSuccess);
		
		if(m_GetProfileFail != null && _Fail != null)
			_Fail(m_GetProfileFail);
	}
	#endregion

	#region Utility
	private void AlertBothConditions(string _Action)
	{
		Print.LogWarning("Both fail and success conditions for " + _Action + " are met simultaniously.");
	}
	#endregion

	#region UnityCallbacks
	private void OnApplicationPause(bool _Pause)
	{
		// Fires only on resume. Clearing the event makes each queued callback run once.
		if(!_Pause && m_InstallAttempted != null)
		{
			m_InstallAttempted();
			m_InstallAttempted = null;
		}
	}
	
	void OnApplicationQuit()
	{
		// Tells the Java side to stop when the application quits.
		Tango.CallStatic("stop");
	}
	#endregion
}
