// Stands in for the Chartboost Unity SDK (ChartboostSDK.Chartboost and its CBLocation, which the
// game names ChartBoostSDK.CBLocation): an interstitial network with nothing to show. init and
// setCustomId are logged; showInterstitial finds no ad, so shouldDisplayInterstitial and onPause
// are never raised.
using System;
using UnityEngine;

namespace ChartBoostSDK
{
    /// <summary>
    /// A named place in the game where an interstitial may be shown.
    /// </summary>
    public class CBLocation
    {
        private readonly string m_Name;

        public CBLocation(string _Name)
        {
            m_Name = _Name;
        }

        public override string ToString()
        {
            return m_Name;
        }
    }
}

namespace ChartboostSDK
{
    using ChartBoostSDK;

    public static class Chartboost
    {
        /// <summary>
        /// Raised with true while an ad covers the game and with false when it is gone.
        /// </summary>
        public static event Action<bool> onPause;
        /// <summary>
        /// Asked before an interstitial that has loaded is displayed; false keeps it hidden.
        /// </summary>
        public static event Func<CBLocation, bool> shouldDisplayInterstitial;

        public static void init(string _AppId, string _AppSignature)
        {
            Debug.Log("Chartboost.init " + _AppId);
        }

        public static void setCustomId(string _CustomId)
        {
            Debug.Log("Chartboost.setCustomId " + _CustomId);
        }

        /// <summary>
        /// No interstitial ever loads, so nothing is displayed.
        /// </summary>
        public static void showInterstitial(CBLocation _Location)
        {
            Debug.Log("Chartboost.showInterstitial " + _Location + ": no ad to show");
        }
    }
}
