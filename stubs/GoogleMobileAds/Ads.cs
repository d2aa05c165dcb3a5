// Stand-in for the Google Mobile Ads plug-in (GoogleMobileAds.Api), written from the game's calls:
// ads load at once, and Show shows and closes at once, each step said on standard output.
using System;
using System.Collections.Generic;

// The stand-in's ads never fail to load, so nothing raises OnAdFailedToLoad.
#pragma warning disable CS0067

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) => Console.WriteLine("[Ads] initialized for app " + appId);
    }

    public class AdRequest
    {
        internal readonly string testDevices;

        AdRequest(string testDevices)
        {
            this.testDevices = testDevices;
        }

        public class Builder
        {
            readonly List<string> testDevices = new List<string>();

            public Builder AddTestDevice(string deviceId)
            {
                testDevices.Add(deviceId);
                return this;
            }

            public AdRequest Build() => new AdRequest(string.Join(", ", testDevices));
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize("320x50");

        internal readonly string size;

        AdSize(string size)
        {
            this.size = size;
        }
    }

    public enum AdPosition
    {
        Bottom = 1,
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class Reward : EventArgs
    {
    }

    /// <summary>A banner, shown at its position once loaded.</summary>
    public class BannerView
    {
        readonly string adUnitId;

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
            Console.WriteLine("[Ads] banner " + adUnitId + " made (" + adSize.size + ") at " + position);
        }

        public void LoadAd(AdRequest request) => Console.WriteLine("[Ads] banner " + adUnitId + " loaded and shown, test devices: " + request.testDevices);

        public void Destroy() => Console.WriteLine("[Ads] banner " + adUnitId + " destroyed");
    }

    public class InterstitialAd
    {
        readonly FullScreenAd ad;

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId)
        {
            ad = new FullScreenAd("interstitial", adUnitId);
        }

        public void LoadAd(AdRequest request) => ad.Load(request);

        public bool IsLoaded() => ad.loaded;

        public void Show()
        {
            if (ad.Show())
            {
                ad.Say("closed");
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class RewardBasedVideoAd
    {
        /// <summary>Stand-in only: while true the user skips the videos, so Show closes them with no reward.</summary>
        public static bool UserSkips;

        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        readonly FullScreenAd ad = new FullScreenAd("reward video", null);

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<Reward> OnAdRewarded;

        RewardBasedVideoAd()
        {
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            ad.adUnitId = adUnitId;
            ad.Load(request);
        }

        public bool IsLoaded() => ad.loaded;

        /// <summary>Shows the loaded video and closes it: OnAdRewarded (one "reward") unless the user skips, then OnAdClosed.</summary>
        public void Show()
        {
            if (!ad.Show())
            {
                return;
            }
            if (UserSkips)
            {
                ad.Say("skipped");
            }
            else
            {
                ad.Say("rewarded");
                OnAdRewarded?.Invoke(this, new Reward());
            }
            ad.Say("closed");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>What an interstitial and a reward video share: an ad that loads at once and shows once a load.</summary>
    sealed class FullScreenAd
    {
        readonly string kind;
        internal string adUnitId;
        internal bool loaded;

        internal FullScreenAd(string kind, string adUnitId)
        {
            this.kind = kind;
            this.adUnitId = adUnitId;
        }

        internal void Load(AdRequest request)
        {
            loaded = true;
            Say("loaded, test devices: " + request.testDevices);
        }

        /// <summary>Shows the loaded ad, which then needs another load; false when none is loaded.</summary>
        internal bool Show()
        {
            bool shown = loaded;
            loaded = false;
            Say(shown ? "shown" : "not shown: not loaded");
            return shown;
        }

        internal void Say(string what) => Console.WriteLine("[Ads] " + kind + " " + adUnitId + " " + what);
    }
}
