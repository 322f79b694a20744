/*
 * Boost upgrade menu. Initialize hides the indicator and calls ProcessUIStuff, which fills the
 * current level, next level and cost texts from GameManager, chooses between the upgrade panel and
 * the max panel, and plays a pulse. Upgrade buys one level when the stored level is below the cap
 * and the gems cover the cost. Otherwise it shows a notification and opens the IAP menu from the
 * pool. The texts are refreshed in every case. CloseMenu hands this menu back to the pool and
 * opens the main menu in the pool's callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBoostMenu : MonoBehaviour {

	public Text CurrentBoostText;
	public Text UpgradeCurrentBoostText;
	public Text UpgradeNextBoostText;
	public Text UpgradeBoostCostText;
	public CanvasGroup CurrentBoostIndicator;

	public GameObject UpgradeObj;
	public GameObject MaxBoostObj;
	public GameObject CostObj;

	
	public void Initialize()
	{

		// Start the indicator invisible so the fade below can flash it in and back out.
		CurrentBoostIndicator.alpha = 0;
		ProcessUIStuff();
	}

	void ProcessUIStuff ()
	{


		CurrentBoostText.text = VELTEREL_WB_Singleton<GameManager>.Instance.GetCurrentBoostLevelValue().ToString();

		UpgradeCurrentBoostText.text = VELTEREL_WB_Singleton<GameManager>.Instance.GetCurrentBoostLevelValue().ToString();
		UpgradeNextBoostText.text = VELTEREL_WB_Singleton<GameManager>.Instance.GetNextBoostLevelValue().ToString();
		UpgradeBoostCostText.text = VELTEREL_WB_Singleton<GameManager>.Instance.GetNextBoostUpgradeCost().ToString();

		GameUpgradesData initialData= VELTEREL_WB_Singleton<GameDataManager>.Instance.GetGameUpgradesData();

		// Only the exact cap shows the max panel; any lower level keeps the upgrade and cost
		// panels visible.
		if(initialData.BoostLevel == GameManager.BoostMaxLevel)
		{
			UpgradeObj.SetActive(false);
			CostObj.SetActive(false);
			MaxBoostObj.SetActive(true);
		}
		else
		{
			UpgradeObj.SetActive(true);
			CostObj.SetActive(true);
			MaxBoostObj.SetActive(false);
		}

		// After a 0.5 s delay the text grows to 1.2× over 0.5 s, then shrinks back to 1 over 0.5
		// s, so each refresh gives a 1.5 s pulse.
		LeanTween.scale(CurrentBoostText.gameObject,new Vector3(1.2f,1.2f,1.2f),0.5f).setOnComplete(()=>{
			LeanTween.scale(CurrentBoostText.gameObject,Vector3.one,0.5f);
		}).setDelay(0.5f);

		// The indicator fades in and out on the same timing, so it flashes together with the text
		// pulse.
		LeanTween.alphaCanvas(CurrentBoostIndicator,1f,0.5f).setOnComplete(()=>{
			LeanTween.alphaCanvas(CurrentBoostIndicator,0f,0.5f);
		}).setDelay(0.5f);

	}

	public void Upgrade()
	{
		GameUpgradesData initialData= VELTEREL_WB_Singleton<GameDataManager>.Instance.GetGameUpgradesData();
		if(initialData.BoostLevel <GameManager.BoostMaxLevel)
		{
			if(VELTEREL_WB_Singleton<GameManager>.Instance.GetGemsBalance() >= VELTEREL_WB_Singleton<GameManager>.Instance.GetNextBoostUpgradeCost())
			{
				// The cost is read again here, before the level is incremented, so the amount
				// charged matches the price that was compared.
				VELTEREL_WB_Singleton<GameManager>.Instance.ConsumeVirtualCurrency(VELTEREL_WB_Singleton<GameManager>.Instance.GetNextBoostUpgradeCost());
				initialData.BoostLevel++;
				VELTEREL_WB_Singleton<GameDataManager>.Instance.SetGameUpgradesData(initialData);
			}
			else
			{
				VELTEREL_WB_Singleton<UISystem>.Instance.ShowGenericUINotification("NOT ENOUGH GEMS!",UISystem.NotificationLocation.Top);
				// If the player cannot afford the upgrade, the IAP menu is opened on top of this
				// one, which stays open.
				VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI,
				                                                      "UI_IAPMenu",null);
			}
		}
        // This runs on every path, including at the cap, so the texts are refreshed and the pulse
        // plays again after each tap.
        ProcessUIStuff();
	}

	public void CloseMenu()
	{

		// The main menu is fetched only in the callback, after this menu has been handed back to
		// the pool.
		VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject,()=>{
			GameObject mainMenu = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI,"UI_MainMenu",null);
			mainMenu.GetComponent<UIMainMenu>().Initialize();
		});

	}
}
