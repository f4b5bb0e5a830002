// Stands in for the attribution and analytics trackers (MobileAppTracker, Adjust, AppsFlyerBridge):
// each call is written to the log with Debug.Log and nothing is sent anywhere.
using System.Collections.Generic;
using UnityEngine;
using Prime31;

public static class MobileAppTracker
{
    public static void login(ulong _UserId)
    {
        Debug.Log("MobileAppTracker.login " + _UserId);
    }

    public static void action(ulong _UserId, string _Action)
    {
        Debug.Log("MobileAppTracker.action " + _UserId + " " + _Action);
    }

    public static void purchase(ulong _UserId, Purchase _Purchase, double _Revenue)
    {
        Debug.Log("MobileAppTracker.purchase " + _UserId + " " + _Purchase.productId + " " + _Revenue);
    }
}

public static class Adjust
{
    /// <summary>
    /// Only logs here, whereas the Adjust SDK's trackEvent queues the event, with its parameters,
    /// to be sent to Adjust's servers.
    /// </summary>
    public static void trackEvent(string _EventToken, Dictionary<string, string> _Parameters)
    {
        Debug.Log("Adjust.trackEvent " + _EventToken + " " + MiniJSON.Serialize(_Parameters));
    }

    public static void trackRevenue(double _AmountInCents, string _EventToken, Dictionary<string, string> _Parameters)
    {
        Debug.Log("Adjust.trackRevenue " + _AmountInCents + " " + _EventToken + " " + MiniJSON.Serialize(_Parameters));
    }
}

public static class AppsFlyerBridge
{
    public static void TrackEvent(ulong _UserId, string _EventName)
    {
        Debug.Log("AppsFlyerBridge.TrackEvent " + _UserId + " " + _EventName);
    }

    public static void Purchase(ulong _UserId, string _ProductId, double _Revenue)
    {
        Debug.Log("AppsFlyerBridge.Purchase " + _UserId + " " + _ProductId + " " + _Revenue);
    }
}
