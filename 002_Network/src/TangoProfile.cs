/*
 * Holds one Tango account's profile fields. They are set directly or read from a MiniJSON
 * dictionary or JSON string, with defaults for absent keys.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TangoProfile
{
	public TangoProfile()
	{
		FriendIDList = new List<string>();
	}

	public TangoProfile(IDictionary _ProfileData) // JSON read from service.
	{
		FriendIDList = new List<string>();

		ID = (string)_ProfileData["AccountId"];
		FirstName = GetProfileField(_ProfileData, "FirstName", string.Empty);
		LastName = GetProfileField(_ProfileData, "LastName", string.Empty);
		// FullName falls back to FirstName, a space and LastName. A profile with only FirstName
		// Ann therefore gets "Ann " with a trailing space.
		UserName = GetProfileField(_ProfileData, "FullName", FirstName + " " + LastName);
		Avatar = GetProfileField(_ProfileData, "ProfilePhotoUrl", string.Empty);
		// An explicit HasApp value wins. Otherwise the app counts as installed only when AppList
		// contains AppConfig.TANGO_APP_ID.
		if(_ProfileData.Contains("HasApp"))
		{
			HasApp = (bool)_ProfileData["HasApp"];
		}
		else
		{
			HasApp = false;
			if(_ProfileData.Contains("AppList"))
			{
				var AppList = (IList)_ProfileData["AppList"];
				if(AppList != null && AppList.Contains(AppConfig.TANGO_APP_ID))
				{
					HasApp = true;
				}
			}
		}

		Print.Log(DebugInfo());
	}
	
	public TangoProfile(string _JSON)
		: this(GetProfileData(_JSON))
	{
	}

	/// <summary>
	/// Unlike the other constructors, this one does not create FriendIDList, so it stays null.
	/// </summary>
	public TangoProfile(string _ID, string _UserName, string _FirstName, string _LastName, string _Avatar, bool _HasApp)
	{
		ID = _ID;
		UserName = _UserName;
		FirstName = _FirstName;
		LastName = _LastName;
		Avatar = _Avatar;
		HasApp = _HasApp;
	}

	public string ID{ get; set; }
	public string UserName{ get; set; }
	public string FirstName{ get; set; }
	public string LastName{ get; set; }
	public string Avatar{ get; set; }
	public bool HasApp {get; set;}

	public List<string> FriendIDList{ get; set; }

	public string DebugInfo()
	{
		return string.Format("TangoProfile ID: {0}, UserName: {1}, FirstName: {2}, LastName: {3}, Avatar: {4}", ID, UserName, FirstName, LastName, Avatar);
	}

	private static Dictionary<string, object> GetProfileData(string _JSON)
	{
		IDictionary result = MiniJSON.Deserialize(_JSON) as IDictionary;
		// Expects a Profile array and uses its first element, which must be a Dictionary<string,
		// object>.
		Dictionary<string, object> profile = (result["Profile"] as IList)[0] as Dictionary<string, object>;
		return profile;
	}

	private static string GetProfileField(IDictionary _ProfileData, string _Key, string _DefaultValue)
	{
		// A key that is present with a null value returns null rather than the default.
		if(_ProfileData.Contains(_Key))
		{
			return (string)_ProfileData[_Key];
		}
		else
		{
			return _DefaultValue;
		}
	}
}
