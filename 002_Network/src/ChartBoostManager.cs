/*
 * Wraps the Chartboost SDK. Init runs the SDK setup once and hooks its pause and
 * interstitial-decision callbacks, and Show forwards requests only after Init. The decision
 * callback allows the bootup ad after more than one login and a gameplay ad at most once per three
 * minutes.
 */
using System;

public class ChartBoostManager
{
	private static bool m_Inited = false;
	/// <summary>
	/// Tick zero, so the first gameplay check always passes the three-minute gap.
	/// </summary>
	private static DateTime m_LastGameplayAd = new DateTime(0);

	public static readonly ChartBoostSDK.CBLocation BootupAd = new ChartBoostSDK.CBLocation(AppConfig.TANGO_APP_ID + "_bootup_ad");
	public static readonly ChartBoostSDK.CBLocation GameplayAd = new ChartBoostSDK.CBLocation(AppConfig.TANGO_APP_ID + "_gameplay_ad");

	/// <summary>
	/// SDK init and event subscriptions happen once, so repeated calls do not add duplicate
	/// handlers.
	/// </summary>
	public static void Init(string _AppID, string _AppSignature)
	{
		Print.Log("ChartBoostManager.Init");
		if (!m_Inited)
		{
			ChartboostSDK.Chartboost.init(_AppID, _AppSignature);
			ChartboostSDK.Chartboost.onPause += OnPause;
			ChartboostSDK.Chartboost.shouldDisplayInterstitial += ShouldDisplayInterstitial;
		}
		m_Inited = true;
	}

	public static void SetUserID( ulong _UserID )
	{
		if (m_Inited)
		{
			ChartboostSDK.Chartboost.setCustomId(_UserID.ToString());
		}
	}

	public static void Show(ChartBoostSDK.CBLocation _Location)
	{
		Print.Log("ChartBoostManager.Show " + _Location.ToString());
		if (m_Inited)
		{
			ChartboostSDK.Chartboost.showInterstitial(_Location);
		}
	}

	/// <summary>
	/// Stops UI rendering while the SDK reports a pause and resumes it afterwards.
	/// </summary>
	private static void OnPause(bool _Pause)
	{
		if (m_Inited)
		{
			UIRender.instance.enabled = !_Pause;
		}

	}

	/// <summary>
	/// A LoginCounter of 1 blocks the bootup ad and 2 allows it; any location other than the two
	/// known ones is allowed.
	/// </summary>
	private static bool ShouldDisplayInterstitial(ChartBoostSDK.CBLocation _Location)
	{
		Print.Log("ChartBoostManager.ShouldDisplayInterstitial(" + _Location + ")");

		if (_Location == BootupAd)
		{
			Print.Log("ChartBoostManager.ShouldDisplayInterstitial boot up Login counter: " + Account.instance.LoginCounter);
			if (Account.instance.LoginCounter > 1)
			{
				return true;
			}
			return false;
		}
		if (_Location == GameplayAd)
		{
			Print.Log("ChartBoostManager.ShouldDisplayInterstitial game play " + m_LastGameplayAd);
			if (DateTime.Now - m_LastGameplayAd > TimeSpan.FromMinutes(3))
			{
				// Only an approved show resets the timer.
				m_LastGameplayAd = DateTime.Now;
				return true;

			}
			return false;
		}

		return true;
	}
}
