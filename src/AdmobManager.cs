/*
 * Drives Google Mobile Ads banner, interstitial and rewarded video formats. Init hooks the events
 * of the shared RewardBasedVideoAd instance. The Cache methods load an interstitial or rewarded
 * video ahead of time, the availability checks gate the Show methods, and the rewarded-video
 * events set didCompleteRewardedVideo, which the close handler passes to the callback stored by
 * ShowRewardedVideo. Banners show themselves: ShowBannerAd replaces any current banner and its
 * load event makes it visible. Init must run before CacheRewardedVideo, which calls LoadAd on the
 * instance Init stores.
 */
using System;



using UnityEngine;

using GoogleMobileAds.Api;



// This file handles Admob ad services.

public class AdmobManager : VELTEREL_WB_Singleton<AdmobManager>, IInitCallBack
{

    private RewardBasedVideoAd rewardBasedVideo;
    private BannerView bannerView;
    private InterstitialAd interstitial;

    /// <summary>
    /// Stored by ShowRewardedVideo and invoked from the close handler with whether a reward
    /// arrived.
    /// </summary>
    Action<bool> onRewardVideoCompleteCallback;

    public void Init(Action callBack)
    {

        rewardBasedVideo = RewardBasedVideoAd.Instance;
        rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
        rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
        rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;

        callBack();
        UISplashScreen.UnRegisterSingleton(gameObject);
    }

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {

    }


    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {

    }


    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {

    }

    /// <summary>
    /// Set by the rewarded event and reset when a video starts and after the callback runs, so each
    /// close reports only the current video.
    /// </summary>
    bool didCompleteRewardedVideo = false;
    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        didCompleteRewardedVideo = false;
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        if (onRewardVideoCompleteCallback != null)
        {
            // Reports whether a reward event arrived since the video started; the flag is then
            // cleared for the next video.
            onRewardVideoCompleteCallback(didCompleteRewardedVideo);
            didCompleteRewardedVideo = false;
        }
    }


    public void HandleRewardBasedVideoRewarded(object sender, GoogleMobileAds.Api.Reward args)
    {
        didCompleteRewardedVideo = true;
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
    }



    public void ShowBannerAd()
    {
        // A banner already shown is hidden and destroyed before its reference is replaced.
        HideBannerAd();
        string bannerAdID = string.Empty;

        bannerView = new BannerView(bannerAdID, AdSize.Banner, AdPosition.Bottom);
        AdRequest request = new AdRequest.Builder().Build();
        bannerView.LoadAd(request);

        // The handler removes itself on the first load, so this banner's Show runs once.
        bannerView.OnAdLoaded += BannerView_OnAdLoaded;
    }

    private void BannerView_OnAdLoaded(object sender, EventArgs e)
    {
        bannerView.OnAdLoaded -= BannerView_OnAdLoaded;
        bannerView.Show();
    }

    public void HideBannerAd()
    {
        // With no banner this does nothing, which lets ShowBannerAd call it unconditionally.
        if (bannerView != null)
        {
            bannerView.Hide();
            bannerView.Destroy();
            bannerView = null;
        }
    }



    public void CacheInterstitial()
    {
        string interstitialId = string.Empty;

        // A loaded interstitial is kept; one that is missing or not loaded yet is replaced by a
        // new object and a new request.
        if (interstitial != null)
        {
            if (interstitial.IsLoaded())
            {
                return;
            }
        }

        interstitial = new InterstitialAd(interstitialId);
        AdRequest request = new AdRequest.Builder().Build();
        interstitial.LoadAd(request);
    }

    public void CacheRewardedVideo()
    {
        string rewardedAdId = string.Empty;

        if (rewardBasedVideo != null)
        {
            // A rewarded video already loaded is not requested again.
            if (rewardBasedVideo.IsLoaded())
            {
                return;
            }
        }

        Debug.Log("<color=red>Caching ad!</color");
        AdRequest request = new AdRequest.Builder().Build();
        rewardBasedVideo.LoadAd(request, rewardedAdId);
    }

    public void ShowInterstitial()
    {
        if (IsInterstitialAvailable())
        {
            interstitial.Show();
            // Dropping the shown interstitial makes IsInterstitialAvailable false until
            // CacheInterstitial loads another.
            interstitial = null;
        }
    }

    public void ShowRewardedVideo(Action<bool> onCompleteCallback)
    {
        // The callback is stored even when no video is loaded; in that case nothing is shown and
        // it is not called now.
        onRewardVideoCompleteCallback = onCompleteCallback;

        if (IsRewardedVideoAvailable())
        {
            rewardBasedVideo.Show();
        }
    }

    public bool IsInterstitialAvailable()
    {
        if (interstitial != null)
        {
            if (interstitial.IsLoaded())
            {
                return true;
            }
        }
        return false;
    }

    public bool IsRewardedVideoAvailable()
    {
        if (rewardBasedVideo != null)
        {
            if (rewardBasedVideo.IsLoaded())
            {
                return true;
            }
        }

        return false;
    }
}
