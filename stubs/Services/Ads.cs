// Stand-in for the Google Mobile Ads (AdMob) and AdColony ad plugins: ads load at once and play through at once.
using System;

namespace GoogleMobileAds.Api
{
    public enum AdSize
    {
        Banner
    }

    public enum AdPosition
    {
        Bottom
    }

    public sealed class AdRequest
    {
        private AdRequest()
        {
        }

        public sealed class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class Reward : EventArgs
    {
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    /// <summary>
    /// The one rewarded video. Nothing is fetched: LoadAd loads at once and raises OnAdLoaded; Show plays the
    /// video through at once (opening, started, rewarded, closed), and after it the video is no longer loaded.
    /// </summary>
    public sealed class RewardBasedVideoAd
    {
        private static readonly RewardBasedVideoAd instance = new RewardBasedVideoAd();
        private bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        private RewardBasedVideoAd()
        {
        }

        public static RewardBasedVideoAd Instance
        {
            get { return instance; }
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        /// <summary>
        /// Does nothing unless loaded. The video is unloaded before its events, so a closed handler may load the next.
        /// </summary>
        public void Show()
        {
            if (!loaded)
            {
                return;
            }
            loaded = false;
            Console.Error.WriteLine("[ads] rewarded video shown");
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            OnAdRewarded?.Invoke(this, new Reward());
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Loads at once; Show (only when loaded) plays it through and unloads it.
    /// </summary>
    public sealed class InterstitialAd
    {
        private bool loaded;

        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (!loaded)
            {
                return;
            }
            loaded = false;
            Console.Error.WriteLine("[ads] interstitial shown");
        }
    }

    /// <summary>
    /// LoadAd raises OnAdLoaded at once, so only handlers added before LoadAd hear it.
    /// </summary>
    public sealed class BannerView
    {
        public event EventHandler<EventArgs> OnAdLoaded;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        public void LoadAd(AdRequest request)
        {
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Show()
        {
            Console.Error.WriteLine("[ads] banner shown");
        }

        public void Hide()
        {
        }

        public void Destroy()
        {
        }
    }
}

namespace AdColony
{
    public enum AdOrientationType
    {
        AdColonyOrientationPortrait
    }

    public class AppOptions
    {
        public string UserId { get; set; }
        public AdOrientationType AdOrientation { get; set; }
    }

    public class AdOptions
    {
        public bool ShowPrePopup { get; set; }
        public bool ShowPostPopup { get; set; }
    }

    public sealed class InterstitialAd
    {
        internal InterstitialAd(string zoneId)
        {
            ZoneId = zoneId;
        }

        public string ZoneId { get; private set; }

        /// <summary>
        /// Set once the ad has been shown.
        /// </summary>
        public bool Expired { get; internal set; }
    }

    /// <summary>
    /// Nothing is fetched: a request loads an ad for the zone at once and raises OnRequestInterstitial; ShowAd
    /// plays it through at once (opened, reward granted with success true, closed) and leaves it expired.
    /// </summary>
    public static class Ads
    {
        public static event Action<InterstitialAd> OnRequestInterstitial;
        public static event Action<string> OnRequestInterstitialFailedWithZone;
        public static event Action<InterstitialAd> OnOpened;
        /// <summary>Zone id, success, currency name, amount.</summary>
        public static event Action<string, bool, string, int> OnRewardGranted;
        public static event Action<InterstitialAd> OnClosed;
        public static event Action<InterstitialAd> OnExpiring;

        public static void Configure(string appId, AppOptions appOptions, params string[] zoneIds)
        {
        }

        public static void RequestInterstitialAd(string zoneId, AdOptions adOptions)
        {
            OnRequestInterstitial?.Invoke(new InterstitialAd(zoneId));
        }

        /// <summary>
        /// Does nothing for a missing or expired ad.
        /// </summary>
        public static void ShowAd(InterstitialAd ad)
        {
            if (ad == null || ad.Expired)
            {
                return;
            }
            ad.Expired = true;
            Console.Error.WriteLine("[ads] AdColony video shown");
            OnOpened?.Invoke(ad);
            OnRewardGranted?.Invoke(ad.ZoneId, true, "Reward", 1);
            OnClosed?.Invoke(ad);
        }
    }
}
