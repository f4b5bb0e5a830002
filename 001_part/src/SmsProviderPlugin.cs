/*
 * Wraps a Java SMS provider object so C# code can ask whether an SMS composer exists and open it
 * with a message body and optional recipients.
 */
using UnityEngine;

public class SmsProviderPlugin
{
	private static AndroidJavaObject m_SmsProvider;

	public SmsProviderPlugin()
	{
	}

	static SmsProviderPlugin()
	{
		// Created once on Android, when the class is first used.
		if (Application.platform == RuntimePlatform.Android)
		{
			m_SmsProvider = new AndroidJavaObject("com.casino.service.SmsProvider", new object[0]);
		}
	}

	public static bool IsSMSComposerAvailable()
	{
		return m_SmsProvider.Call<bool>("isSMSComposerAvailable", new object[0]);
	}

	public static void ShowSMSComposer(string _Body)
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}
		// Null recipients leave the address empty.
		ShowSMSComposer(_Body, null);
	}

	public static void ShowSMSComposer(string _Body, string[] _Recipients)
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			return;
		}
		string empty = string.Empty;
		if (_Recipients != null && _Recipients.Length > 0)
		{
			// Recipients "111" and "222" give the address "smsto:111;222;".
			empty = "smsto:";
			foreach (string str in _Recipients)
			{
				empty = empty + str + ";";
			}
		}
		// The address is passed first and the body second.
		m_SmsProvider.Call("showSMSComposer", new object[] { empty, _Body });
	}
}
