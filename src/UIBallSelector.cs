/*
 * One tile in a character shop grid. Initialize binds the tile to a CharacterData, shows its cost
 * and icon, switches between the buy button and the bought icon from the unlock state, enables
 * buying when the gem balance covers the cost, and lights the indicator if this is the saved
 * selection. All enabled tiles share the static onBallSelected event: selecting one tile raises
 * its ID, and every other tile clears its own indicator. Initialize must run before the tile is
 * selected or receives the event, because both read _bd.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBallSelector : MonoBehaviour {

	public Image BallIcon;
	public GameObject BoughtIcon;
	public Image SelectedIndicator;

	public GameObject BuyButtonObj;

	public Button BuyButton;
	public Text BallCostText;

	private CharacterData _bd;

	private bool isUnlocked = false;

	/// <summary>
	/// Static, so every enabled tile hears every selection; each tile subscribes only while
	/// enabled.
	/// </summary>
	public static event System.Action<string> onBallSelected;

	private void OnEnable()
	{
		onBallSelected += UIBallSelector_onBallSelected;
	}

	private void OnDisable()
	{
		onBallSelected -= UIBallSelector_onBallSelected;
	}

	void UIBallSelector_onBallSelected (string ballid)
	{
		// The tile that raised the event also receives it, but it keeps its indicator because the
		// IDs match.
		if(!ballid.Equals(_bd.ID))
		{
			UnSelectBall();
		}
	}

	public void Initialize(CharacterData bd) {

		_bd = bd;
		BallCostText.text = bd.Cost.ToString();
		BallIcon.sprite = VELTEREL_WB_Singleton<SpritesManager>.Instance.GetUIIconFor(bd.ID);
		ProcessLock();
		ProcessBuyButtonInteractability();
		ProcessCurrentSelectedBall();
	}

	void ProcessCurrentSelectedBall ()
	{
		string charId = VELTEREL_WB_Singleton<GameDataManager>.Instance.GetCurrentSelectedCharacter();
		if(charId == _bd.ID)
		{
			SelectedIndicator.enabled = true;
		}
		else
		{
			UnSelectBall();
		}
	}

	void ProcessLock ()
	{
		isUnlocked = VELTEREL_WB_Singleton<CharacterDataManager>.Instance.IsCharacterUnlocked(_bd.ID);

		if(isUnlocked)
		{
			BuyButtonObj.SetActive(false);
			BoughtIcon.SetActive(true);
		}
		else
		{
			BuyButtonObj.SetActive(true);
			BoughtIcon.SetActive(false);
		}

	}

	void ProcessBuyButtonInteractability ()
	{
		// This is evaluated only when Initialize runs, so the button does not follow later balance
		// changes.
		if(RalraTo.VirtualStorage.GetItemBalance("Gems") >= _bd.Cost)
		{
			BuyButton.interactable = true;
		}
		else
		{
			BuyButton.interactable = false;
		}

	}

	void UnSelectBall()
	{
		SelectedIndicator.enabled = false;
	}

	public void SelectBall ()
	{
		// A locked tile keeps the saved selection as it is and only plays the error sound.
		if(isUnlocked)
		{
			SelectedIndicator.enabled = true;
			VELTEREL_WB_Singleton<GameDataManager>.Instance.SetCurrentSelectedCharacter(_bd.ID);

			if(onBallSelected!=null)
				onBallSelected(_bd.ID);
			VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("UIClick");
		}
		else
		{
			VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("UIError");
		}

	}

	public void UnlockBall ()
	{


		// Order matters here: deduct gems, save the purchase, mark unlocked, refresh the visuals,
		// then select, because SelectBall ignores locked tiles.
		if(RalraTo.VirtualStorage.GetItemBalance("Gems") >= _bd.Cost)
		{
			RalraTo.VirtualStorage.TakeItem("Gems",_bd.Cost);
			VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("ChaChing",0.6f);
			VELTEREL_WB_Singleton<GameDataManager>.Instance.SetCharacterBought(_bd.ID);
			isUnlocked =true;
			ProcessLock();
			SelectBall();
		}
		else
		{
			VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("UIError");
		}

	}
}
