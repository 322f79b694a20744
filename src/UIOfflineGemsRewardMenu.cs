/*
 * Shows an amount of offline-earned gems and a collect button. Initialize resets the view and
 * stores the amount and an optional callback. CollectReward switches to the after-collect view and
 * opens a pooled UI_VirtualCurrencyReward for the same amount. When that reward view finishes, the
 * callback runs and this menu returns to the pool.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIOfflineGemsRewardMenu : MonoBehaviour {
    public Text GemsEarnedText;
    public Image VCImg;
    public UIGemFragments GemsFragmentsScript;
    public Text AfterCollectAmtDisplayText;

    public GameObject CollectObj;
    public GameObject AfterAmtObj;

    int rewardAmt;

    System.Action onCollect;

    public void Initialize(int gemsEarned, System.Action callbackOnCollect = null) {
        CollectObj.SetActive(true);
        AfterAmtObj.SetActive(false);

        onCollect = callbackOnCollect;

        AfterCollectAmtDisplayText.text = "+" + gemsEarned;
        GemsEarnedText.text = gemsEarned.ToString();

        rewardAmt = gemsEarned;
    }

    public void CollectReward() {
        CollectObj.SetActive(false);
        AfterAmtObj.SetActive(true);

        var menu = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_VirtualCurrencyReward");
        menu.GetComponent<UIVirtualCurrencyReward>().Initialize(rewardAmt, () => {
            // The callback is optional; Initialize defaults it to null.
            if (onCollect != null) {
                onCollect();
            }

            CloseMenu();
        });
    }

    void CloseMenu() {
        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject);
    }
}
