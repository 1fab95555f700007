// Stand-in for the Chartboost ads SDK: serves no ads, only raises the cache and display callbacks and records the calls.
using System;
using System.Collections.Generic;

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation("Default");

        private string name;

        private CBLocation(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }

    public enum CBImpressionError { Internal, NoAdFound, NetworkFailure }

    public static class Chartboost
    {
        public static List<string> log = new List<string>();

        public static event Action<CBLocation> didCacheInterstitial;
        public static event Func<CBLocation, bool> shouldDisplayInterstitial;
        public static event Action<CBLocation> didDisplayInterstitial;
#pragma warning disable 67
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
        public static event Action<CBLocation> didDismissInterstitial;
        public static event Action<CBLocation> didCloseInterstitial;
        public static event Action<CBLocation> didClickInterstitial;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadMoreApps;
        public static event Action<CBLocation> didDismissMoreApps;
        public static event Action<CBLocation> didCloseMoreApps;
        public static event Action<CBLocation> didClickMoreApps;
        public static event Action<CBLocation> didCacheMoreApps;
        public static event Func<CBLocation, bool> shouldDisplayMoreApps;
        public static event Action<CBLocation> didDisplayMoreApps;
        public static event Action<CBLocation, CBImpressionError> didFailToRecordClick;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
        public static event Action<CBLocation> didDismissRewardedVideo;
        public static event Action<CBLocation> didCloseRewardedVideo;
        public static event Action<CBLocation> didClickRewardedVideo;
        public static event Action<CBLocation> didCacheRewardedVideo;
        public static event Func<CBLocation, bool> shouldDisplayRewardedVideo;
        public static event Action<CBLocation, int> didCompleteRewardedVideo;
        public static event Action<CBLocation> didDisplayRewardedVideo;
        public static event Action<CBLocation> didCacheInPlay;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInPlay;
        public static event Action didPauseClickForConfirmation;
        public static event Action<CBLocation> willDisplayVideo;
#pragma warning restore 67

        public static void cacheInterstitial(CBLocation location)
        {
            log.Add("cacheInterstitial " + location);
            // The cache callback fires here before cacheInterstitial returns, unlike Chartboost,
            // which raises didCacheInterstitial only after the ad has loaded from its servers, or
            // raises didFailToLoadInterstitial when none loads.
            if (didCacheInterstitial != null)
                didCacheInterstitial(location);
        }

        public static void showInterstitial(CBLocation location)
        {
            log.Add("showInterstitial " + location);
            bool show = true;
            if (shouldDisplayInterstitial != null)
            {
                foreach (Func<CBLocation, bool> ask in shouldDisplayInterstitial.GetInvocationList())
                    show &= ask(location);
            }
            if (!show)
                return;
            // No ad is shown here; when no shouldDisplayInterstitial handler refuses, only
            // didDisplayInterstitial fires, and none of the close, dismiss or click events that
            // Chartboost raises for a shown ad ever come.
            log.Add("didDisplayInterstitial " + location);
            if (didDisplayInterstitial != null)
                didDisplayInterstitial(location);
        }
    }
}
