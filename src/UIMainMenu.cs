/*
 * Runs the main menu. It shows or hides the remove-ads button according to the purchased balance,
 * flickers indicators for available unlocks and upgrades, and opens other screens. Most navigation
 * returns this menu to the object pool and, in the pool's callback, fetches and initializes the
 * next menu; the IAP store instead opens on top. The back key quits the application.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RalraTo;

public class UIMainMenu : MonoBehaviour,IResetToDefaults
{
	public GameObject RemoveAdsObj;
	public Image OGIndicator;
	public Image VIndicator;
	public Image BIndicator;

	void OnEnable()
	{
		VirtualItem.onItemBalanceUpdated += VirtualItem_onItemBalanceUpdated;
	}

	void OnDisable()
	{
		VirtualItem.onItemBalanceUpdated -= VirtualItem_onItemBalanceUpdated;
	}

	void VirtualItem_onItemBalanceUpdated (VirtualItem item, int balance, int amtAdded)
	{
		// Only changes to the remove-ads balance refresh the button.
		if(item.ItemID.Equals("velterel_mp_remove_ads_1"))
		{
			CheckForRemoveAdaBalance();
		}
	}

	void Update()
	{
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			VELTEREL_WB_Singleton<GameManager>.Instance.QuitApplication ();
		}
	}

	public void Initialize()
	{
		CheckForRemoveAdaBalance();

		// ShowWorld pairs with the HideWorld calls made when the boost and offline gems menus
		// open.
		VELTEREL_WB_Singleton<GameManager>.Instance.ShowWorld ();

		ProcessUnlockIndicators ();
	}

	public void PlayGame()
	{
		VELTEREL_WB_Singleton<GameManager>.Instance.StartGame ();
		// The game is started before the menu is returned, and no follow-up callback is passed.
		VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool (gameObject, null);
	}

	public void CheckForRemoveAdaBalance()
	{
		if (VirtualStorage.GetItemBalance ("velterel_mp_remove_ads_1") > 0) 
		{
			RemoveAdsObj.SetActive (false);
		}
		else
		{
			RemoveAdsObj.SetActive (true);
		}
	}

	public void OpenSettingsMenu()
	{
		VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool (gameObject, () => {

			var settingsmenu = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI,"UI_SettingsMenu");
			settingsmenu.GetComponent<UISettingsMenu>().Initialize();

		});
	}

	public void OpenIAPStore()
	{
		VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI,"UI_IAPMenu");
	}

	public void OpenBoostMenu()
	{
		VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool (gameObject, () => {

			var boostmenu = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI,"UI_BoostMenu");
			boostmenu.GetComponent<UIBoostMenu>().Initialize();

		});

		// HideWorld is called straight after the return request, not from its callback.
		VELTEREL_WB_Singleton<GameManager>.Instance.HideWorld ();
	}

	public void OpenOfflineGemsMenu()
	{
		VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject, () => {
			var offlineGemsMenu = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI,"UI_OfflineGemsMenu");
			offlineGemsMenu.GetComponent<UIOfflineGemsMenu>().Initialize();
		});

		VELTEREL_WB_Singleton<GameManager>.Instance.HideWorld ();
	}

	public void LoadTutorialLevel()
	{
		// Both tutorial flags are set before the load so they are already in place when the main
		// level starts.
		VELTEREL_WB_Singleton<GameManager>.Instance.isTempTutorialLoad = true;
		VELTEREL_WB_Singleton<GameManager>.Instance.isTutorialLevel = true;
		VELTEREL_WB_Singleton<LevelLoader>.Instance.LoadLevel(GameLevels.MainLevel);
	}

	public void OpenCharacterSelectMenu()
	{
		VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool (gameObject, () => {

			var charSelectMenu = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI,"UI_CharacterSelector");
			charSelectMenu.GetComponent<UICharacterSelector>().Initialize();

		});

		// Opening character selection also notifies the environment generator.
		VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance.EnterExitCharacterSelection ();
	}
		
	public void ProcessUnlockIndicators()
	{
		// All indicators start hidden, and each one flickers only if its own unlock or upgrade
		// check passes.
		OGIndicator.enabled = false;
		BIndicator.enabled = false;

		VIndicator.enabled = false;

		if (VELTEREL_WB_Singleton<CharacterDataManager>.Instance.IsACharacterAvailableToUnlock())
			StartCoroutine(AnimateImageFlicker(VIndicator, 0.5f));

		if (VELTEREL_WB_Singleton<GameManager>.Instance.IsGemsPerHourUpgradeAvailable())
			StartCoroutine (AnimateImageFlicker (OGIndicator, 0.5f));

		if (VELTEREL_WB_Singleton<GameManager>.Instance.IsBoostUpgradeAvailable())
			StartCoroutine (AnimateImageFlicker (BIndicator, 0.5f));
	}

	/// <summary>
	/// Waits delay seconds, then runs four on-off cycles of 0.25 s each. With a delay of 0.5 that
	/// takes 2.5 s, and the image ends hidden.
	/// </summary>
	IEnumerator AnimateImageFlicker(Image img,float delay)
	{
		yield return new WaitForSeconds (delay);
		for (int i = 0; i < 4; i++) 
		{
			img.enabled = true;
			yield return new WaitForSeconds (0.25f);
			img.enabled = false;
			yield return new WaitForSeconds (0.25f);
		}
	}


	#region IResetToDefaults implementation
	public void ResetToDefaults ()
	{

	}
	#endregion
}
