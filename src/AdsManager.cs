/*
 * Keeps one scene-surviving object that loads and shows Google Mobile Ads banner, interstitial and
 * rewarded video ads. Start initializes the SDK, requests all three formats and then attaches the
 * reward and close handlers, which relies on RequestVideo having already set rewardBasedVideo.
 * Banner and interstitial work is skipped once the PlayerPrefs key REMOVE_ADS holds 1, while
 * rewarded video ignores that key. Closing either full-screen ad requests a fresh one, and a
 * granted reward passes myEvt to ResetButton and SecondChance.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using System;

public class AdsManager : MonoBehaviour
{
    public static AdsManager instance;
   
    public BannerView bannerView;
    public RewardBasedVideoAd rewardBasedVideo;
    public InterstitialAd interstitial;
    string IdBanner = "YOUR_BANNER_AD_UNIT_ID";
    string IdInterstitial = "YOUR_INTERSTITIAL_AD_UNIT_ID";
    string IdVideo = "YOUR_REWARDED_VIDEO_AD_UNIT_ID";
    string appId = "YOUR_ADMOB_APP_ID";
	/// <summary>
	/// Only read here, so it must be assigned before a reward is handed out.
	/// </summary>
	public EReward myEvt;
    private void Awake()
    {
        // A second copy destroys itself and returns early so instance keeps pointing at the first
        // one.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);


    }
    void Start()
    {
        MobileAds.Initialize(appId);
        RequestBanner();
        RequestVideo();
        RequestInterstitial();

        // Handlers are attached only here, not in RequestVideo, so reloading after each close does
        // not add them again.
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
    }
    public void RequestInScene()
    {
        RequestBanner();
        RequestVideo();
        RequestInterstitial();
    }
    void RequestBanner()
    {
        if (PlayerPrefs.GetInt("REMOVE_ADS", 0) == 1)
        {
            return;
        }

        // The old banner is hidden and destroyed before being replaced, so calling RequestInScene
        // again leaves no second banner.
        if (bannerView != null)
        {
            bannerView.Hide();
            bannerView.Destroy();
            bannerView = null;
        }
        bannerView = new BannerView(IdBanner, AdSize.Banner, AdPosition.Bottom);

        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();
        // Load the banner with the request.
        bannerView.LoadAd(request);

    }
    public void ShowBanner()
    {
        if (PlayerPrefs.GetInt("REMOVE_ADS", 0) == 1)
        {
            return;
        }

        if (bannerView != null)
            bannerView.Show();
    }
    void RequestInterstitial()
    {
        if (PlayerPrefs.GetInt("REMOVE_ADS", 0) == 1)
        {
            return;
        }

        // Initialize an InterstitialAd.
        if (interstitial != null)
        {
            interstitial.Destroy();
            interstitial = null;
        }
        interstitial = new InterstitialAd(IdInterstitial);
        // Each new InterstitialAd gets its own close handler, which loads the next one once this
        // one is dismissed.
        interstitial.OnAdClosed += HandleInterstitialClose;
        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();
        // Load the interstitial with the request.
        interstitial.LoadAd(request);
    }

    
    public void ShowInterstitial()
    {
        if (PlayerPrefs.GetInt("REMOVE_ADS", 0) == 1)
        {
            return;
        }

        // When nothing is ready, this call shows no ad and only starts a new load for a later
        // call.
        if (interstitial != null && interstitial.IsLoaded())
            interstitial.Show();
        else
            RequestInterstitial();
    }

    public void RequestVideo()
    {
        this.rewardBasedVideo = RewardBasedVideoAd.Instance;
        AdRequest request = new AdRequest.Builder().Build();

        // Load the rewarded video ad with the request.
        this.rewardBasedVideo.LoadAd(request, IdVideo);
    }
    public bool IsRewardVideoLoaded()
    {
        return rewardBasedVideo != null && rewardBasedVideo.IsLoaded();
    }
    public void ShowRewardVideo()
    {
        // In the editor the reward is granted at once, and the load check below still runs.
        if (Application.isEditor)
        {
            ResetButton.instance.OnReward(myEvt);
            SecondChance.instance.OnWatchVideo(myEvt);
        }
        if (rewardBasedVideo != null && IsRewardVideoLoaded())
            rewardBasedVideo.Show();

    }
    /// <summary>
    /// Only the banner is torn down here; a loaded interstitial remains, but ShowInterstitial
    /// refuses it once the key is set.
    /// </summary>
    public void RemoveAds()
    {
        PlayerPrefs.SetInt("REMOVE_ADS", 1);
        if (bannerView != null)
        {
            bannerView.Hide();
            bannerView.Destroy();
            bannerView = null;
        }
    }

    #region ADS_HANDLER
    void HandleRewardBasedVideoRewarded(object sender, Reward e)
    {

        ResetButton.instance.OnReward(myEvt);

        SecondChance.instance.OnWatchVideo(myEvt);
    }
    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        RequestVideo();
    }

    void HandleInterstitialClose(object sender, EventArgs e)
    {
        RequestInterstitial();
    }
    #endregion

}
