// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api), an ad service that can't be had here:
// loads succeed unless a test sets MobileAds.failLoadsForTest, and showing an ad writes it to the log.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static bool failLoadsForTest;

        /// <summary>Starts the service afresh, with a new shared rewarded video.</summary>
        public static void Initialize(string appId)
        {
            RewardBasedVideoAd.Instance = new RewardBasedVideoAd();
            Debug.Log("ads: initialised");
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition { Top, Bottom }

    public class Reward : EventArgs
    {
        public string Type;
        public double Amount;
    }

    public class BannerView
    {
        readonly AdPosition position;
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) => this.position = position;

        /// <summary>A banner shows as soon as it has loaded.</summary>
        public void LoadAd(AdRequest request)
        {
            if (!MobileAds.failLoadsForTest) Show();
        }

        public void Show() => Debug.Log($"ads: banner shown at the {position}");
        public void Hide() => Debug.Log("ads: banner hidden");
        public void Destroy() { }
    }

    public class InterstitialAd
    {
        bool loaded;
        public event EventHandler<EventArgs> OnAdClosed;
        public InterstitialAd(string adUnitId) { }
        public void LoadAd(AdRequest request) => loaded = !MobileAds.failLoadsForTest;
        public bool IsLoaded() => loaded;
        public void Destroy() => loaded = false;

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("ads: interstitial shown");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class RewardBasedVideoAd
    {
        bool loaded;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public static RewardBasedVideoAd Instance { get; internal set; } = new RewardBasedVideoAd();
        public void LoadAd(AdRequest request, string adUnitId) => loaded = !MobileAds.failLoadsForTest;
        public bool IsLoaded() => loaded;

        /// <summary>The video is watched to the end: the reward, then the close.</summary>
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("ads: rewarded video shown");
            OnAdRewarded?.Invoke(this, new Reward { Type = "reward", Amount = 1 });
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
