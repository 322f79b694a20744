/*
 * Character browser that steps through the list from GetAllCharacterNames, starting at the saved
 * selection. currCharacter acts as the cursor. Next and Prev move it by list index, tell
 * GameManager to show that character, then refresh the arrows and the cost panel. Stepping onto an
 * unlocked character saves it as the selection straight away. A locked character only shows its
 * cost and can be bought with UnlockCharacter. CloseMenu shows the saved selection again, so a
 * locked character that was only previewed is dropped, then leaves character selection and returns
 * to the main menu.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UICharacterSelector : MonoBehaviour {

	public GameObject UINextButton;
	public GameObject UIPrevButton;
	public GameObject CostObj;
	public Text CostText;

	/// <summary>
	/// Filled once in Initialize and indexed by position; the arrow logic reads its first and last
	/// entries.
	/// </summary>
	List<string> charactersList;
	string currCharacter;
	public void Initialize () {

		charactersList =VELTEREL_WB_Singleton<CharacterDataManager>.Instance.GetAllCharacterNames();
		currCharacter = VELTEREL_WB_Singleton<GameDataManager>.Instance.GetCurrentSelectedCharacter();
		ProcessNextPrevButtons();
		ProcessDetails();
	}

	void ProcessNextPrevButtons()
	{
		// The first-entry test comes first, so a one-entry list hides Prev and shows Next. Next
		// then does nothing, because 0 + 1 is not less than a Count of 1.
		if(currCharacter.Equals(charactersList[0]))
		{
			UIPrevButton.SetActive(false);
			UINextButton.SetActive(true);
		}
		else if(currCharacter.Equals(charactersList[charactersList.Count-1]))
		{
			UINextButton.SetActive(false);
			UIPrevButton.SetActive(true);
		}
		else
		{
			UIPrevButton.SetActive(true);
			UINextButton.SetActive(true);
		}
	}


	void ProcessDetails()
	{

		CharacterData cd = VELTEREL_WB_Singleton<CharacterDataManager>.Instance.GetCharacterData(currCharacter);
		// Browsing onto an unlocked character saves it as the selection right away, with no
		// confirm step.
		if(VELTEREL_WB_Singleton<CharacterDataManager>.Instance.IsCharacterUnlocked(currCharacter))
		{
			CostObj.SetActive(false);
			VELTEREL_WB_Singleton<GameDataManager>.Instance.SetCurrentSelectedCharacter(cd.ID);
		}
		else
		{
			CostText.text = cd.Cost.ToString();
			CostObj.SetActive(true);

		}

	}


	public void LoadNextCharacter(){
		// If the cursor is not in the list, IndexOf gives -1, and Next then moves to index 0, the
		// first character.
		int currIndex = charactersList.IndexOf(currCharacter);
		currIndex++;
		if(currIndex<charactersList.Count)
		{
			VELTEREL_WB_Singleton<GameManager>.Instance.ChangePlayerCharacter(charactersList[currIndex]);
			currCharacter = charactersList[currIndex];
			ProcessNextPrevButtons();
			ProcessDetails();
		}


	}
	
	public void LoadPrevCharacter(){
		// For a missing cursor, -1 becomes -2 here, so Prev does nothing.
		int currIndex = charactersList.IndexOf(currCharacter);
		currIndex--;
		if(currIndex>=0)
		{
			VELTEREL_WB_Singleton<GameManager>.Instance.ChangePlayerCharacter(charactersList[currIndex]);
			currCharacter = charactersList[currIndex];
			ProcessNextPrevButtons();
			ProcessDetails();
		}
		
	}

	/// <summary>
	/// A successful purchase saves the character as bought and as the selection, then hides the
	/// cost panel. The arrows stay as they are.
	/// </summary>
	public void UnlockCharacter(){
		CharacterData cd = VELTEREL_WB_Singleton<CharacterDataManager>.Instance.GetCharacterData(currCharacter);

		if(VELTEREL_WB_Singleton<GameManager>.Instance.GetGemsBalance() >= cd.Cost)
		{
			VELTEREL_WB_Singleton<GameManager>.Instance.ConsumeVirtualCurrency(cd.Cost);

			VELTEREL_WB_Singleton<GameDataManager>.Instance.SetCharacterBought(cd.ID);
			VELTEREL_WB_Singleton<GameDataManager>.Instance.SetCurrentSelectedCharacter(cd.ID);
			CostObj.SetActive(false);
		}
		else
		{
			VELTEREL_WB_Singleton<UISystem>.Instance.ShowGenericUINotification("NOT ENOUGH GEMS!",UISystem.NotificationLocation.Top);
			VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI,"UI_IAPMenu",null);
		}

	}
	public void CloseMenu()
	{
		// Showing the saved selection again replaces any locked character that was only being
		// previewed.
		VELTEREL_WB_Singleton<GameManager>.Instance.ChangePlayerCharacter(VELTEREL_WB_Singleton<GameDataManager>.Instance.GetCurrentSelectedCharacter());
		VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance.EnterExitCharacterSelection();
		VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject,()=>{
			
			GameObject mainMenu = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI,"UI_MainMenu",null);
			mainMenu.GetComponent<UIMainMenu>().Initialize();
		});
		
	}

}
