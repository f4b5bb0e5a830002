// Stands in for the Appodeal Unity plugin (AppodealAds.Unity.Api.Appodeal, UserSettings and
// AppodealAds.Unity.Common.IRewardedVideoAdListener): an ad network with nothing to show. Every
// cache request reports "failed to load" to the registered listener, isLoaded is always false and
// show displays nothing.
using UnityEngine;
using AppodealAds.Unity.Common;

namespace AppodealAds.Unity.Common
{
    /// <summary>
    /// Rewarded-video callbacks, one per event of the video's lifecycle.
    /// </summary>
    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoLoaded();

        void onRewardedVideoFailedToLoad();

        void onRewardedVideoShown();

        void onRewardedVideoFinished(int _Amount, string _Name);

        void onRewardedVideoClosed();
    }
}

namespace AppodealAds.Unity.Api
{
    public static class Appodeal
    {
        /// <summary>
        /// Ad type flag for rewarded videos.
        /// </summary>
        public const int REWARDED_VIDEO = 128;

        private static IRewardedVideoAdListener m_RewardedVideoListener;
        /// <summary>
        /// Ad types cached automatically after initialisation; the SDK caches every type until told otherwise.
        /// </summary>
        private static int m_AutoCacheTypes = ~0;

        public static void disableLocationPermissionCheck()
        {
            Debug.Log("Appodeal.disableLocationPermissionCheck");
        }

        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener _Listener)
        {
            m_RewardedVideoListener = _Listener;
        }

        public static void setAutoCache(int _AdTypes, bool _AutoCache)
        {
            m_AutoCacheTypes = _AutoCache ? (m_AutoCacheTypes | _AdTypes) : (m_AutoCacheTypes & ~_AdTypes);
        }

        /// <summary>
        /// Types left on auto-cache are requested straight away.
        /// </summary>
        public static void initialize(string _AppKey, int _AdTypes)
        {
            Debug.Log("Appodeal.initialize " + _AppKey + " types " + _AdTypes);
            if ((_AdTypes & m_AutoCacheTypes) != 0)
            {
                cache(_AdTypes & m_AutoCacheTypes);
            }
        }

        /// <summary>
        /// There is never an ad to load: a rewarded-video request reports failure to the listener.
        /// </summary>
        public static void cache(int _AdTypes)
        {
            Debug.Log("Appodeal.cache " + _AdTypes + ": no fill");
            if ((_AdTypes & REWARDED_VIDEO) != 0 && m_RewardedVideoListener != null)
            {
                m_RewardedVideoListener.onRewardedVideoFailedToLoad();
            }
        }

        public static bool isLoaded(int _AdTypes)
        {
            return false;
        }

        /// <summary>
        /// Nothing is loaded, so nothing is shown and false is returned.
        /// </summary>
        public static bool show(int _AdTypes)
        {
            Debug.Log("Appodeal.show " + _AdTypes + ": nothing loaded");
            return false;
        }
    }

    public class UserSettings
    {
        public string UserId { get; private set; }

        public UserSettings setUserId(string _UserId)
        {
            UserId = _UserId;
            return this;
        }
    }
}
