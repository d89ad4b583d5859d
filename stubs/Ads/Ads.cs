// Stand-ins for the ad networks: Unity Ads, Chartboost, the AdMob banner and AdColony. No ads are fetched:
// a rewarded video is ready while online, "plays" for a few seconds of game time and then reports that it
// finished; the banner keeps its shown or hidden state.
using System;
using UnityEngine;
using UnityPlayer;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        /// <summary>
        /// Ready for any placement whenever the machine is online; the real SDK answers whether an
        /// ad has been loaded for that placement.
        /// </summary>
        public static bool IsReady(string placementId) { return Application.online; }

        public static void Show(string placementId, ShowOptions options)
        {
            Console.WriteLine("Unity Ads: playing rewarded video '" + placementId + "'");
            // Always reports Finished after AdVideo.Seconds (3) of game time. The real SDK can
            // also report Skipped or Failed.
            Player.after(AdVideo.Seconds, () =>
            {
                Console.WriteLine("Unity Ads: video finished");
                if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished);
            });
        }
    }

    internal static class AdVideo
    {
        internal const float Seconds = 3f;
    }
}

namespace ChartboostSDK
{
    public enum CBImpressionError { Internal, NoAdFound }

    public class CBLocation
    {
        readonly string name;
        CBLocation(string name) { this.name = name; }
        public static readonly CBLocation Default = new CBLocation("Default");
        public override string ToString() { return name; }
    }

    public static class Chartboost
    {
        public static event Action<bool> didInitialize;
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

        public static bool isInitialized() { return true; }
        /// <summary>
        /// Does nothing in this stub, and cacheRewardedVideo does nothing either; hasRewardedVideo
        /// depends only on being online.
        /// </summary>
        public static void setAutoCacheAds(bool autoCacheAds) { }
        public static bool hasRewardedVideo(CBLocation location) { return Application.online; }
        public static void cacheRewardedVideo(CBLocation location) { }

        public static void showRewardedVideo(CBLocation location)
        {
            if (shouldDisplayRewardedVideo != null && !shouldDisplayRewardedVideo(location)) return;
            Console.WriteLine("Chartboost: playing rewarded video at " + location);
            if (didDisplayRewardedVideo != null) didDisplayRewardedVideo(location);
            Player.after(UnityEngine.Advertisements.AdVideo.Seconds, () =>
            {
                Console.WriteLine("Chartboost: video finished");
                // The int argument is always 0 here. didFailToLoadRewardedVideo,
                // didClickRewardedVideo and didInitialize are never raised by this stub.
                if (didCompleteRewardedVideo != null) didCompleteRewardedVideo(location, 0);
                if (didCloseRewardedVideo != null) didCloseRewardedVideo(location);
                if (didDismissRewardedVideo != null) didDismissRewardedVideo(location);
            });
        }
    }
}

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top, Bottom }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs { }

    public class BannerView
    {
        bool shown;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }

        public void LoadAd(AdRequest request)
        {
            Player.after(0, () =>
            {
                if (!Application.online)
                {
                    if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs());
                    return;
                }
                shown = true;
                Console.WriteLine("AdMob: banner shown");
                if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
            });
        }

        public void Show() { shown = true; Console.WriteLine("AdMob: banner shown"); }
        public void Hide() { if (shown) Console.WriteLine("AdMob: banner hidden"); shown = false; }
        public void Destroy() { shown = false; }
    }
}

/// <summary>AdColony's video zone (the game keeps a dictionary of them and never fills it).</summary>
public class ADCVideoZone { }
