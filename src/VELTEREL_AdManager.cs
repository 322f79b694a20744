using System;
using UnityEngine;
using RalraTo;

/// <summary>
/// The one face of the two ad networks that the UI calls. Ads are cached as they are used: the
/// interstitial from the start and after each showing, rewarded videos whenever one is asked for
/// and none is ready.
/// </summary>
public class VELTEREL_AdManager : VELTEREL_WB_Singleton<VELTEREL_AdManager>, IInitCallBack
{
    public void Init(Action callBack)
    {
        VELTEREL_WB_Singleton<AdmobManager>.Instance.CacheInterstitial();
        UISplashScreen.UnRegisterSingleton(gameObject);
        callBack();
    }

    /// <summary>
    /// False once the remove-ads product is owned.
    /// </summary>
    public bool CanShowAd()
    {
        return VirtualStorage.GetItemBalance(VirtualAssets.REMOVE_ADS_PRODUCT_ID) == 0;
    }

    public bool IsInterstitialAvailable()
    {
        if (VELTEREL_WB_Singleton<AdmobManager>.Instance.IsInterstitialAvailable())
        {
            return true;
        }
        VELTEREL_WB_Singleton<AdmobManager>.Instance.CacheInterstitial();
        return false;
    }

    public void ShowAd()
    {
        ShowInterstitialAd();
    }

    public void ShowInterstitialAd()
    {
        if (CanShowAd())
        {
            VELTEREL_WB_Singleton<AdmobManager>.Instance.ShowInterstitial();
            VELTEREL_WB_Singleton<AdmobManager>.Instance.CacheInterstitial();
        }
    }

    /// <summary>
    /// With no video ready from either network, both are asked to cache one and false is returned.
    /// </summary>
    public bool IsRewardedVideoAvailable()
    {
        if (VELTEREL_WB_Singleton<AdmobManager>.Instance.IsRewardedVideoAvailable() || VELTEREL_WB_Singleton<AdColonyManager>.Instance.IsRewardedVideoAvailable())
        {
            return true;
        }
        VELTEREL_WB_Singleton<AdmobManager>.Instance.CacheRewardedVideo();
        VELTEREL_WB_Singleton<AdColonyManager>.Instance.CacheRVAd();
        return false;
    }

    /// <summary>
    /// Plays the ready video, Admob first, then caches the next; with none ready the callback gets false.
    /// </summary>
    public void ShowRewardedVideo(Action<bool> onCompleteCallback)
    {
        if (VELTEREL_WB_Singleton<AdmobManager>.Instance.IsRewardedVideoAvailable())
        {
            VELTEREL_WB_Singleton<AdmobManager>.Instance.ShowRewardedVideo(onCompleteCallback);
            VELTEREL_WB_Singleton<AdmobManager>.Instance.CacheRewardedVideo();
        }
        else if (VELTEREL_WB_Singleton<AdColonyManager>.Instance.IsRewardedVideoAvailable())
        {
            VELTEREL_WB_Singleton<AdColonyManager>.Instance.ShowRewardedVideo(onCompleteCallback);
            VELTEREL_WB_Singleton<AdColonyManager>.Instance.CacheRVAd();
        }
        else
        {
            onCompleteCallback(false);
        }
    }
}
