/*
 * Wraps the AdColony SDK for one rewarded video zone. Init configures the SDK and subscribes to
 * its request, open, reward, close and expiry events, CacheRVAd asks for an ad, and
 * ShowRewardedVideo plays it. The event handlers keep the cached ad in rvAd and the reward result
 * in isRVSuccess, and OnClosed hands that result to the callback stored by ShowRewardedVideo. Init
 * must run before caching or showing, since the zone is only registered with the SDK in
 * ConfigureAds.
 */
using System;


using UnityEngine;



using AdColony;



// This file handles Ad Colony ad services.

public class AdColonyManager : VELTEREL_WB_Singleton<AdColonyManager>, IInitCallBack
{



    /// <summary>
    /// Set by ShowRewardedVideo and invoked on each close of a rewarded ad with whether the reward
    /// was granted; it is not cleared afterwards.
    /// </summary>
    Action<bool> onVideoCompleteCallback;



    private string RVZoneIDAndroid = "YOUR_ADCOLONY_ANDROID_ZONE_ID";

    private string RVZoneIDIOS = "YOUR_ADCOLONY_IOS_ZONE_ID";



    /// <summary>
    /// Reset to false when the ad opens and overwritten by the reward event, so a video closed
    /// without a reward reports false.
    /// </summary>
    private bool isRVSuccess;



    AdColony.InterstitialAd rvAd = null;



    public void Init(Action callBack)

    {

        ConfigureAds();



        AdColony.Ads.OnRequestInterstitial += AdColony_Ads_OnRequestInterstitial;

        AdColony.Ads.OnRequestInterstitialFailedWithZone += AdColony_Ads_OnRequestInterstitialFailedWithZone;



        AdColony.Ads.OnOpened += AdColony_Ads_OnOpened;

        AdColony.Ads.OnRewardGranted += AdColony_Ads_OnRewardGranted;

        AdColony.Ads.OnClosed += AdColony_Ads_OnClosed;

        AdColony.Ads.OnExpiring += AdColony_Ads_OnExpiring;



        // The callback runs right after the event subscriptions, without waiting for any ad to
        // load.
        callBack();

        UISplashScreen.UnRegisterSingleton(gameObject);

    }



    private void AdColony_Ads_OnRequestInterstitialFailedWithZone(string zoneid)

    {

    }



    private void AdColony_Ads_OnRequestInterstitial(InterstitialAd ad)

    {

        // Only ads for the zone passed to Configure are kept; others are ignored.
        if (ad.ZoneId.Equals(RVZoneIDAndroid))
        {
            rvAd = ad;
        }

    }



    private void AdColony_Ads_OnExpiring(InterstitialAd ad)

    {

        if (ad.ZoneId.Equals(RVZoneIDAndroid))
        {
            // An expiring cached ad triggers a fresh request so a playable ad can be ready again.
            CacheRVAd();
        }

    }



    private void AdColony_Ads_OnOpened(InterstitialAd ad)

    {

        if (ad.ZoneId.Equals(RVZoneIDAndroid))
        {
            isRVSuccess = false;
        }

    }



    private void AdColony_Ads_OnClosed(InterstitialAd ad)

    {

        if (ad.ZoneId.Equals(RVZoneIDAndroid))

        {

            if (onVideoCompleteCallback != null)
            {
                onVideoCompleteCallback(isRVSuccess);
            }

            // Clearing the reference makes IsRewardedVideoAvailable false until CacheRVAd is
            // called and a new request succeeds.
            rvAd = null;

        }

    }



    private void AdColony_Ads_OnRewardGranted(string zoneid, bool success, string currencyName, int currencyAmount)

    {

        // Not filtered by zone; any reward event sets the flag.
        isRVSuccess = success;

    }



    private void ConfigureAds()

    {

        AppOptions appOptions = new AppOptions

        {

            UserId = "MP",

            AdOrientation = AdOrientationType.AdColonyOrientationPortrait

        };

        AdColony.Ads.Configure("YOUR_ADCOLONY_APP_ID", appOptions, new string[] { RVZoneIDAndroid });

    }



    private void RequestRVAd()

    {

        AdOptions adOptions = new AdOptions

        {

            ShowPostPopup = false,

            ShowPrePopup = false

        };



        AdColony.Ads.RequestInterstitialAd(RVZoneIDAndroid, adOptions);

    }



    public void CacheRVAd()

    {

        // A request is made when no ad is cached or the cached one has expired; a live ad is left
        // as it is.
        if(rvAd != null)
        {
            if (rvAd.Expired)
            {
                RequestRVAd();
            }
        }
        else
        {
            RequestRVAd();
        }

        

    }



    public bool IsRewardedVideoAvailable()

    {

        if (rvAd != null)
        {
            if (!rvAd.Expired)
            {
                return true;
            }
            return false;
        }
            return false;
    }



    public void ShowRewardedVideo(Action<bool> onCompelteCallback)

    {

        // With no ready ad nothing is shown and the callback is neither stored nor called.
        if (IsRewardedVideoAvailable())

        {

            onVideoCompleteCallback = onCompelteCallback;

            AdColony.Ads.ShowAd(rvAd);

        }

    }


}
