/*
 * Shows the current and next offline gems-per-hour rate and the next upgrade cost, all read from
 * GameManager, and buys the upgrade with gems. Each refresh also pulses the current-rate text and
 * fades the indicator in and out. Initialize hides the indicator before the first refresh. Closing
 * returns this menu to the pool, then opens and initializes the main menu from the pool callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIOfflineGemsMenu : MonoBehaviour {
    public Text CurrentGemsPerHourText;
    public Text UpgradeCurrentGPH;
    public Text UpgradeNextGPH;
    public Text UpgradeCostText;
    public CanvasGroup CurrentIndicator;

    public GameObject UpgradeObj;
    public GameObject MaxObj;
    public GameObject CostObj;

    public void Initialize() {
        CurrentIndicator.alpha = 0;
        ProcessUIStuff();
    }

    void ProcessUIStuff() {
        CurrentGemsPerHourText.text = VELTEREL_WB_Singleton<GameManager>.Instance.GetCurrentOfflineGemsPerHour().ToString();
        UpgradeCurrentGPH.text = CurrentGemsPerHourText.text;
        UpgradeNextGPH.text = VELTEREL_WB_Singleton<GameManager>.Instance.GetNextOfflineGemsPerHour().ToString();
        UpgradeCostText.text = VELTEREL_WB_Singleton<GameManager>.Instance.GetNextGemsPerHourUpgradeCost().ToString();

        // After a 0.5 s delay, the text scales up to 1.2 over 0.5 s and then back to 1 over 0.5 s,
        // about 1.5 s in total.
        LeanTween.scale(CurrentGemsPerHourText.gameObject, new Vector3(1.2f, 1.2f, 1.2f), 0.5f).setOnComplete(() => {
            LeanTween.scale(CurrentGemsPerHourText.gameObject, Vector3.one, 0.5f);
        }).setDelay(0.5f);

        // Uses the same timing as the scale pulse, so the indicator is fully visible when the text
        // is at its largest.
        LeanTween.alphaCanvas(CurrentIndicator, 1f, 0.5f).setOnComplete(() => {
            LeanTween.alphaCanvas(CurrentIndicator, 0f, 0.5f);
        }).setDelay(0.5f);
    }

    public void Upgrade() {
        // Fetched before the balance check but only written back when the upgrade is bought.
        var savedData = VELTEREL_WB_Singleton<GameDataManager>.Instance.GetGameUpgradesData();

        if(VELTEREL_WB_Singleton<GameManager>.Instance.GetGemsBalance() >= VELTEREL_WB_Singleton<GameManager>.Instance.GetNextGemsPerHourUpgradeCost()) {
            // The cost is read again here before the level is raised, so the amount charged is the
            // same price that was checked.
            VELTEREL_WB_Singleton<GameManager>.Instance.ConsumeVirtualCurrency(VELTEREL_WB_Singleton<GameManager>.Instance.GetNextGemsPerHourUpgradeCost());
            savedData.GemsPerHourLevel++;

            VELTEREL_WB_Singleton<GameDataManager>.Instance.SetGameUpgradesData(savedData);
        }
        else {
            VELTEREL_WB_Singleton<UISystem>.Instance.ShowGenericUINotification("NOT ENOUGH GEMS!", UISystem.NotificationLocation.Top);
            // With too few gems, it shows a notification and also opens the pooled UI_IAPMenu.
            VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_IAPMenu");
        }

        // Runs on both paths, so the texts are re-read from GameManager and the pulse plays even
        // when the purchase fails.
        ProcessUIStuff();
    }

    public void CloseMenu() {
        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject, () => {
            var menu = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_MainMenu");
            menu.GetComponent<UIMainMenu>().Initialize();
        });
    }
}
