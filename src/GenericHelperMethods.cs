using UnityEngine;
using RalraTo;

public class GenericHelperMethods : MonoBehaviour {

    private GameObject loadingDisplay;

    string iosUrl = "https://itunes.apple.com/us/app/make-path/id0000000000?ls=1&mt=8";
    string androidUrl = "https://play.google.com/store/apps/details?id=com.example.makepath";

    public void ReturnObjectToPool()
    {
        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject);
    }

    public void OpenIAPStore()
    {
        VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_IAPMenu");
    }
    
    public void ShowLeaderboards()
    {
        VELTEREL_WB_Singleton<SocialPlatformManager>.Instance.ShowLeaderboard();
    }

    public void ShowAchievements()
    {
        VELTEREL_WB_Singleton<SocialPlatformManager>.Instance.ShowAchievements();
    }

    public void ShowInterstitialAd()
    {
        VELTEREL_WB_Singleton<VELTEREL_AdManager>.Instance.ShowInterstitialAd();
    }

    public void RewardedVideoWithReward(int rewardAmt)
    {
        if (VELTEREL_WB_Singleton<VELTEREL_AdManager>.Instance.IsRewardedVideoAvailable())
        {
            VELTEREL_WB_Singleton<VELTEREL_AdManager>.Instance.ShowRewardedVideo((bool isSuccess) =>
            {
                if (isSuccess)
                {
                    GameObject obj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_VirtualCurrencyReward");
                    obj.GetComponent<UIVirtualCurrencyReward>().Initialize(rewardAmt);
                }
            });
        }
        else
        {
            VELTEREL_WB_Singleton<UISystem>.Instance.ShowGenericUINotification("CHECK BACK LATER", UISystem.NotificationLocation.Top);
        }
    }

    public void OpenObjectives()
    {
        VELTEREL_WB_Singleton<GameManager>.Instance.OpenObjectivesMenu();
    }
    public void CloseObjectives()
    {
        VELTEREL_WB_Singleton<GameManager>.Instance.CloseObjectivesMenu();
    }

    public void RefreshEverything()
    {
        VELTEREL_WB_Singleton<VELTEREL_AchievementsManager>.Instance.RefreshAchievements();
        VELTEREL_WB_Singleton<UnityIAPManager>.Instance.RestorePurchases();
    }

    public void PlayAudioClip(string clip)
    {
        VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip(clip);
    }

    public void PlayUIClick()
    {
        VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("UIClick");
    }

    public void GiveVirtualCurrency()
    {
        VirtualStorage.GiveItem(VirtualAssets.GetVIDString(VirtualAssets.VID.Gems), 10000);
    }

    public void OpenGameLinkToRate()
    {
        #if UNITY_IOS
        Application.OpenURL(iosUrl);
        #else
        Application.OpenURL(androidUrl);
        #endif
    }

    public void OpenFBPage()
    {
        Application.OpenURL("https://www.facebook.com/ExampleStudio");
    }

    public void OpenTwitterPage()
    {
        Application.OpenURL("https://twitter.com/ExampleStudio");
    }

    public void OpenGooglePlusPage()
    {
        Application.OpenURL("https://plus.google.com/u/0/000000000000000000000");
    }


}
