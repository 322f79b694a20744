using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using GameAnalyticsSDK;

/// <summary>
/// Singleton that drives session start and end, theme rotation, word-letter pickups, boost and
/// offline-gem upgrades and app quit. Init wires every event subscription, so nothing here reacts
/// before Init runs.
/// </summary>
public class GameManager: VELTEREL_WB_Singleton<GameManager>, IInitCallBack{

	#region Vars

	public List<AudioClip> bgMusic = new List<AudioClip>();
	/// <summary>
	/// Holds one entry per theme in EnvColors, so its length must stay equal to the number of
	/// themes added in InitEnvColors.
	/// </summary>
	List<int> accessList=new List<int>(new int[] { 0, 1, 2, 3, 4, 5 }); //New array of 6. Access array defines sequence to step through each env color scheme.
	int accessListIndex=0; //Current position in access array of env color scheme.
	List<EnvironmentColor> EnvColors=new List<EnvironmentColor>(); //List of environment color schemes
	
	public Material PathMat; //Reference to the player pressure plate's material
	public Material BGMat; //Background and "walls" material

	/// <summary>
	/// This is the list of pickup words.
	/// </summary>
	List<string> PickupWordsList = new List<string>(){"PATH","BONUS","WOW","AWESOME","GEMS","PERFECT","BOOST","FALL","JUMP","SPEED","POWER","PETROL","CAR","BIKE","TRUCK","AIRPLANE"};
	/// <summary>
	/// The app only quits once this list is empty, so every registered object must unregister
	/// itself.
	/// </summary>
	List<GameObject> appQuitListeners=new List<GameObject>(); //App Quit Listeners are for game objects that gets notified when the app is quitted
	
	#region Player
	private GameObject _localPlayer; //Reference to the player's game object
	public GameObject LocalPlayer{
		get{ return _localPlayer;}
	}
	Vector3 defaultPlayerPos = new Vector3(0,2,0); //Default pos for the player at game start
	#endregion Player
	
	#region UIVars
	GameObject mainGameUI; //Reference to the main game's UI object
	public GameObject tutorialUI; //Reference to the tutorial's UI object
	#endregion UIVars

	#region PublicMembers
	public bool isResuming = false; //Checks is there is currently a resume request from the game
	public bool isGameInProgress=false; //This is used to check if the game is in progress
	
public bool isTempTutorialLoad=false; //This means we're loading a level to show a temp tutorial
		
	public bool isTutorialLevel = false; //This is true if we have never played even once
	public bool canTouchTutorialLevel=false; //Becomes true when the tutorial level has loaded completely and pressure plates are ready to be touched
	#endregion PublicMembers
	
	public EnvironmentColor CurrentEnvColor; //Reference to the current environment color scheme

	public RenderTexture screenshotRT;

	/// <summary>
	/// This is the UI element that displays that a three letter alphabet is currently being completed during gameplay
	/// </summary>
	GameObject pickupWordStatusUI;

	#region Session Variables: Game resets every session
	/// <summary>
	/// Stores the diamond total that was collected in one session.
	/// </summary>
	int sessionGems=0;

	/// <summary>
	/// This list contains all the letter indices that were collected in a session.
	/// </summary>
	[HideInInspector]
	public List<int> sessionPickupLetterIndices=new List<int>();
	#endregion Session Variables: Game resets every session

	#region GamePointsPickupSettings
	public const int PickupLetterValue=10;
	#endregion GamePointsPickupSettings

	#region BoostSettings
	/// <summary>
	/// The amount of gems it costs to boost is defined here
	/// </summary>
	public const int BoostCost=20;

	/// <summary>
	/// This boost cost is the base amount of blocks that are shown for boost. The player can upgrade this
	/// </summary>
	public const int BoostDefBlks=10;

	/// <summary>
	/// This boost increase is how much is added to the "upgraded" boost cost
	/// </summary>
	public const int BoostIncreaseInLevel=5;

	/// <summary>
	/// This boost base upgrade cost is how much more it costs to upgrade the player's boost trail
	/// </summary>
	public const int BoostBaseUpgradeCost=200;

	/// <summary>
	/// The boost max level is how many times you can upgrade the boost
	/// </summary>
	public const int BoostMaxLevel=4;
	#endregion BoostSettings

	#region CameraView
	/// <summary>
	/// Def cam ortho size refers to the camera orthographic size during gameplay
	/// End game cam ortho size refers to the camera orthographic size when the game has completed (zoomed out increase size)
	/// </summary>
	const int DefCamOrthoSize=4,EndGameCamOrthoSize=7;
	#endregion CameraView

	#region OfflineGems
	/// <summary>
	/// This is the default value of offline gems you get after n minutes of not playing. This value gets
	/// increased based on how many times the player has upgraded to an increased value of gems per hour
	/// </summary>
	public const int OfflineGemsBaseValue=5;

	/// <summary>
	/// The player can increase the amount of gems he gets offline per hour. This increment is amount by which
	/// the number of gems per hour is increased
	/// </summary>
	public const int OfflineGemsIncreaseInLevel = 20;

	/// <summary>
	/// The player has to pay a certain amount of gems in order to increase his gems per hour. This is the
	/// base amount of gems the player has to pay to increase his total capacity for offline gems
	/// </summary>
	public const int OfflineGemsBaseCost=200;

	/// <summary>
	/// The player can only get gems per hour NOT AFTER 12 hours. The time stamps after the player plays again or quits 
	/// basically doesn't matter. It sets a time stamp based on the last time he was offline only and awards gems based on 
	/// that time.
	/// </summary>
	public const int MaxOfflineGemsTime=43200;
	#endregion OfflineGems

	#region Events
	public static event System.Action onGameStart;

	public static event System.Action onGameEnd;
	
	public static event System.Action<bool> onHideWorld;
	
	public static event System.Action onApplicationQuit;
	#endregion Events
	#endregion Vars


	#region IInitCallBack implementation


	/// <summary>
	/// Initialize must run first so the access list is shuffled before the first scene load picks a
	/// theme. The callback comes before the splash unregister.
	/// </summary>
	public void Init (System.Action callBack)
	{
		Initialize();
		
		InitEnvColors();
		
		UnityEngine.SceneManagement.SceneManager.sceneLoaded+=SceneManager_sceneLoaded;

		LevelLoader.beforeLevelLoad+=LevelLoader_beforeLevelLoad;
	
		Pickup.onPickup+=Pickup_onPickup;

		AlphabetPickup.onAlphabetPickup+=AlphabetPickup_onAlphabetPickup;

		UITutorial.onTutorialStatus+=UITutorial_onTutorialStatus;
		
		callBack();
		
		UISplashScreen.UnRegisterSingleton(gameObject);
	}

	void UITutorial_onTutorialStatus (bool status)
	{
		// A false status marks the tutorial as finished, so later level loads no longer force
		// tutorial mode.
		if(!status){
			PlayerPrefs.SetInt("TutorialFinished",1);
		}
	}

	void AlphabetPickup_onAlphabetPickup (char alphabet)
	{
		ProcessAlphabetPickup(alphabet);
	}

	/// <summary>
	/// Gems go to storage at once and are also counted for this session so EndGame can log the
	/// session total.
	/// </summary>
	void Pickup_onPickup (PickupType ptype, int amt, GameObject obj)
	{
		if(ptype==PickupType.Gem){
			sessionGems+=amt;
			RalraTo.VirtualStorage.GiveItem("Gems",amt);
		}
	}

	void LevelLoader_beforeLevelLoad (string level)
	{
		// Leaving the splash screen skips the tutorial flag reset and the music stop.
		if(VELTEREL_WB_Singleton<LevelLoader>.Instance.prevLevel.Equals(GameLevels.SplashScreen))
				return;

		if(PlayerPrefs.GetInt("TutorialFinished",0)==0){
			isTutorialLevel=true;
		}else{
			isTutorialLevel=false;
		}

		canTouchTutorialLevel = false;

		VELTEREL_WB_Singleton<AudioManager>.Instance.StopMusic(()=>{

		});
	}

	void SceneManager_sceneLoaded (UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
	{
		// Cancels tweens still running on this object, such as the end-game camera zoom and the
		// pickup status timer, so they do not act on the new scene.
		LeanTween.cancel(gameObject);
		// The pooled menu does not survive the scene change, so the cached reference is dropped
		// and the next open fetches it again.
		objectivesMenu=null;
		if(scene.name.Equals(GameLevels.MainLevel.ToString())){ //Starting main level
			if(CurrentGame.currentLevelData==null){
				CurrentGame.currentLevelData=new LevelMap();
			}
			// Picks the next theme on every main-level load, which advances the access index by
			// one.
			ChangeEnvMatColors();
			VELTEREL_WB_Singleton<AudioManager>.Instance.PlayPlayList(bgMusic);
			VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance.InitializeDefaultBlock();
			// The default block must exist first, because SpawnPlayer places the player on it.
			SpawnPlayer();
			Camera.main.orthographicSize=DefCamOrthoSize;
			// A temporary tutorial load goes straight into play instead of the main menu. The flag
			// is one-shot.
			if(isTempTutorialLoad){
				isTutorialLevel = true;
				StartGame();
				isTempTutorialLoad=false;
			}else{
				GameObject goj=VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI,"UI_MainMenu");
				goj.GetComponent<UIMainMenu>().Initialize();
			}
			//Must be placed here so it appears over other UI's
			ProcessOfflineGems(); //Check if we have gems we can award player for his time spent offline while we were waiting
		}
		// Saves on every scene load, including non-main scenes.
		VELTEREL_WB_Singleton<GameDataManager>.Instance.Save();
	}

	void OnApplicationFocus (bool hasFocus)
	{
		// On losing focus, pauses only a live, unpaused game, and stamps offline time unless a
		// quit is in progress, because QuitApplication already stamps.
		if(!hasFocus){
			if(isGameInProgress && !isResuming){
				Time.timeScale=0;
			}
			if(!isQuitting){ //IF we're not actually quitting
				SetOfflineGemsTimeStamp(); //Set time stamp to see how long player is offline
			}
		}else{
			// On regaining focus, shows the resume UI once. isResuming keeps repeated focus events
			// from opening it again.
			if(isGameInProgress && !isResuming){
				GameObject goj=VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI,"UI_ResumeGame");
				goj.GetComponent<UIResumeGame>().Initialize();
				isResuming=true;
			}
			
			//Only process if we are in Main Level (we might be in splash screen)
			if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Equals(GameLevels.MainLevel.ToString()))
				ProcessOfflineGems(); //Check if we have gems we can award player for his time spent offline while we were waiting
		}
	}
	#endregion



	#region Initialize
	/// <summary>
	/// Initializes the first boot state, the tutorial state and analytics.
	/// </summary>
	void Initialize(){
		// The first boot keeps the themes in order 0..5. Every later boot starts from a shuffled
		// order.
		if(PlayerPrefs.GetInt("FirstBoot",0)!=0){ //First boot?
			RandomizeAccessList(); //Not first boot - randomize access list!
		}else{
			PlayerPrefs.SetInt("FirstBoot",1); //Set as not first boot anymore
		}
		if(PlayerPrefs.GetInt("TutorialFinished",0)==0){
			isTutorialLevel = true;
		}else{
			isTutorialLevel= false;
		}
		isQuitting=false;
		GameAnalytics.Initialize();
	}

	/// <summary>
	/// Initializes all the defined environment colors.
	/// </summary>
	void InitEnvColors(){
		// Clears first so a repeat call does not duplicate themes. Six themes match the six
		// access-list entries.
		EnvColors.Clear();
		EnvColors.Add(new EnvironmentColor("65CCFFFF","004263FF","B0DEFF00"));
		EnvColors.Add(new EnvironmentColor("FF9A9AFF","452772FF","FFB0B000"));
		EnvColors.Add(new EnvironmentColor("4CECD9FF","004A63FF","B0FFF500"));
		EnvColors.Add(new EnvironmentColor("FFD57CFF","702A2AFF","FFDCB000"));
		EnvColors.Add(new EnvironmentColor("B5BC4CFF","144F36FF","D7FFB000"));
		EnvColors.Add(new EnvironmentColor("7974FFFF","280D4FFF","FFC1C100"));
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update(){
		//This is used to catch every single tap on the screen as soon as the finger touches it
		if(isGameInProgress && Input.touchCount>0){
			// Only the first touch is read, and only at the moment it begins.
			Touch touch = Input.GetTouch(0);
			switch(touch.phase) {
			case TouchPhase.Began:
				// Ignores taps during the 0.1 s after a boost press, so that press does not also
				// stop the block. Also ignores taps while time is paused.
				if(!boostClicked && Time.timeScale>0){
					VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance.StopBlockOnTap();
				}
				break;
			}
		}
	}

	#endregion Initialize

	#region GameStartAndEnd

	/// <summary>
	/// Starts the game.
	/// </summary>
	public void StartGame(){
		// Clears boostClicked so a press left over from the menu cannot swallow the first tap.
		GameAnalytics.NewProgressionEvent (GAProgressionStatus.Start, "game");
		boostClicked=false;
		VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance.StartGame();
		_localPlayer.GetComponent<PlayerController>().StartGame();
		mainGameUI=VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI,"UI_MainGame");
		mainGameUI.GetComponent<UIMainGame>().Initialize();
		isGameInProgress=true;
		// Letter indices are per session, so they are cleared before listeners hear onGameStart.
		sessionPickupLetterIndices.Clear();
		if(onGameStart!=null)
			onGameStart();
		VELTEREL_WB_Singleton<VELTEREL_AdManager>.Instance.IsRewardedVideoAvailable();
		VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("Welcome",0.65f,1f,false,false,LeanTweenType.linear,0f);
	}

	/// <summary>
	/// Ends the game.
	/// </summary>
	public void EndGame(){
		// Zooms the camera out from its current size to 7 over 0.5 s. A scene load cancels this
		// tween.
		LeanTween.value(gameObject,Camera.main.orthographicSize,EndGameCamOrthoSize,0.5f).setEase(LeanTweenType.easeOutCubic)
			.setOnUpdate ((float val)=>{
				Camera.main.orthographicSize=val;
			});
		VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance.EndGame();
		isGameInProgress=false;
		// The score is read before EndSession, so the game-over UI and analytics get this
		// session's value.
		int sessScore=VELTEREL_WB_Singleton<ScoringSystem>.Instance.SessionScore;
		VELTEREL_WB_Singleton<GameStatistics>.Instance.LogIncreasingStat(GameStatistics.DIAMONDS_COLLECTED,sessionGems);
		// Reset right after logging, so gems picked up later are not counted twice.
		sessionGems=0;
		VELTEREL_WB_Singleton<ScoringSystem>.Instance.EndSession();
		VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("GameOver",0.5f,1.1f,false,false,LeanTweenType.linear,0f);
		if(onGameEnd!=null)
			onGameEnd();
		if(mainGameUI!=null){
			VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(mainGameUI);
			mainGameUI=null;
		}
		if(tutorialUI!=null){
			VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(tutorialUI);
			tutorialUI=null;
		}
		PickupWordsData pwd=VELTEREL_WB_Singleton<GameDataManager>.Instance.GetPickupWordsData();
		// The word screen shows when letters were taken this session or the current word stands
		// complete. It opens the game-over screen when it finishes.
		if(sessionPickupLetterIndices.Count>0||pwd.currentWordIndex==pwd.lastCompletedWordIndex){ //If we have pickup alphabets
			GameObject goj=VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI,"UI_PickupWordProcessor",()=>{
				GameObject obj=VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI,"UI_GameOver");
				obj.GetComponent<UIGameOver>().Initialize(sessScore); 
			});
			goj.GetComponent<UIPickupWordProcessor>().Initialize();
		}else{
			GameObject goj=VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI,"UI_GameOver");
			goj.GetComponent<UIGameOver>().Initialize(sessScore);
		}
		GameAnalytics.NewProgressionEvent (GAProgressionStatus.Complete, "game", sessScore);
	}
	#endregion GameStartAndEnd


	private void ChangeEnvMatColors(){
		// The access list maps the step index to a theme index. For example, with order
		// [3,0,5,...] and index 0, theme 3 is used.
		EnvironmentColor ec= EnvColors[accessList[accessListIndex]];
		CurrentEnvColor=ec;
		//Change colors of environment as specified in defined EnvironmentColors class value
		BGMat.SetColor("_TopColor",VELTEREL_Utilities.hexToColor(ec.TopColor)); //Set the BG color
		BGMat.SetColor("_MidColor",VELTEREL_Utilities.hexToColor(ec.BottomColor)); //Set the BG color
		BGMat.SetColor("_BottomColor",VELTEREL_Utilities.hexToColor(ec.BottomColor)); //Set the BG color
		PathMat.SetColor("_FogColor",VELTEREL_Utilities.hexToColor(ec.BottomColor)); //Set the Path color
		PathMat.SetColor("_LightTint",VELTEREL_Utilities.hexToColor(ec.TintColor));
		IterateAccessArray(); //Go to the next position in access list array, reset and randomize at end of array
	}

	void RandomizeAccessList(){
		accessList = VELTEREL_Utilities.ShuffleList <int>(accessList);
	}

	void IterateAccessArray(){
		accessListIndex++;
		// After all six themes have been used, the order is reshuffled and starts again, so no
		// theme repeats within one pass.
		if(accessListIndex >= EnvColors.Count){
			//Hit end of array - time to reshuffle indexes and begin from start
			accessListIndex = 0;
			RandomizeAccessList();
		}
	}


	private void SpawnPlayer(){
		string curPlayer = VELTEREL_WB_Singleton<GameDataManager>.Instance.GetCurrentSelectedCharacter();
		_localPlayer=VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.Player,curPlayer);
		_localPlayer.transform.SetParent(VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance.gameObject.transform);
		PlayerPlaceholderBlock ppb = VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance.defaultBlockObj.GetComponent<PlayerPlaceholderBlock>();
		ppb.Initialize(_localPlayer);
		_localPlayer.GetComponent<PlayerController>().Initialize();
	}
	
	public void ChangePlayerCharacter(string newCharacterName)
	{
		// Only swaps the character once a player exists. Before the first spawn, the new choice
		// takes effect from saved data in SpawnPlayer.
		if(_localPlayer!=null){
			
			VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(_localPlayer);
			_localPlayer=VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.Player,newCharacterName);
			_localPlayer.transform.SetParent(VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance.gameObject.transform);
			PlayerPlaceholderBlock ppb = VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance.defaultBlockObj.GetComponent<PlayerPlaceholderBlock>();
			ppb.Initialize(_localPlayer);
			_localPlayer.GetComponent<PlayerController>().Initialize();
			
		}
	}
	
	/// <summary>
	/// Returns the sprite name for virtual item ID. Why? Because the virtual item names differ from their sprite counterparts
	/// </summary>
	/// <returns>The sprite name for virtual item I.</returns>
	/// <param name="vid">Vid.</param>
	public string GetSpriteNameForVirtualItemID(string vid){
		string temp=string.Empty;
		switch(vid){
		// The gem item is drawn with a sprite of a different name. Every other ID is already its
		// own sprite name.
		case "Gems": //Sprite Image name: StarIcon
			temp="StarIcon";
			break;
			
		default:
			temp=vid;
			break;
		}
		return temp;
	}


	#region UI


	/// <summary>
	/// Opens the objectives menu.
	/// </summary>
	GameObject objectivesMenu=null;
	public void OpenObjectivesMenu(){
		// Returns the cached instance, so repeat calls never pull a second menu from the pool.
		if(objectivesMenu==null){
			objectivesMenu=VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI,"UI_ObjectivesMenu");
		}
	}
	
	/// <summary>
	/// Closes the objectives menu.
	/// </summary>
	public void CloseObjectivesMenu(){
		if(objectivesMenu!=null){
			VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(objectivesMenu);
			objectivesMenu=null;
		}
	}
	#endregion UI

	#region BoostFunctions
	/// <summary>
	/// Enables the boost.
	/// </summary>
	public void EnableBoost(){
		// Without enough gems, nothing is taken and no boost is applied.
		if(GetGemsBalance()>=BoostCost){
			RalraTo.VirtualStorage.TakeItem("Gems",BoostCost);
			VELTEREL_WB_Singleton<EnvironmentGenerator>.Instance.EnableBoost(GetExtraBoostBasedOnBoostLevel());
		}
	}

	bool boostClicked=false; //Set to true when we click on the boost button so we don't stop the block when pressing the boost button at the same time
	/// <summary>
	/// Boosts the clicked to true and sets back to false afterwards to prevent stopping the block with player
	/// </summary>
	public void BoostClicked(){
		boostClicked = true;
		// The flag clears itself 0.1 s later. Overlapping presses each start their own reset.
		StartCoroutine(AutoBoostClickFalse());
	}

	IEnumerator AutoBoostClickFalse(){
		yield return new WaitForSeconds(0.1f);
		boostClicked=false;
	}

	/// <summary>
	/// Gets the current base boost level value. This shows how many blocks will appear
	/// </summary>
	/// <returns>The current boost level value.</returns>
	public int GetCurrentBoostLevelValue(){
		GameUpgradesData gud= VELTEREL_WB_Singleton<GameDataManager>.Instance.GetGameUpgradesData(); //Get game upgrades data
		// Base of 10 blocks plus 5 per level. For example, level 2 gives 20 blocks and the next
		// level gives 25.
		return gud.BoostLevel*BoostIncreaseInLevel+BoostDefBlks;
	}

	/// <summary>
	/// Gets the increased boost level value. This is how many blocks the next level will be
	/// </summary>
	/// <returns>The next boost level value.</returns>
	public int GetNextBoostLevelValue(){
		return GetCurrentBoostLevelValue()+BoostIncreaseInLevel;
	}

	/// <summary>
	/// Gets the extra boost based on boost level. This is how many additional blocks has the user upgraded
	/// </summary>
	/// <returns>The extra boost based on boost level.</returns>
	public int GetExtraBoostBasedOnBoostLevel(){
		GameUpgradesData gud= VELTEREL_WB_Singleton<GameDataManager>.Instance.GetGameUpgradesData(); //Get game upgrades data
		// Only the upgraded part, without the 10 base blocks. Level 2 gives 10.
		return gud.BoostLevel*BoostIncreaseInLevel;
	}

	/// <summary>
	/// Gets the boost upgrade cost in gold. The cost is always double the previous value
	/// </summary>
	/// <returns>The next boost upgrade cost.</returns>
	public int GetNextBoostUpgradeCost(){
		GameUpgradesData gud= VELTEREL_WB_Singleton<GameDataManager>.Instance.GetGameUpgradesData(); //Get game upgrades data
		// Cost is 200 times 2 to the power of the level: 200, 400, 800, 1600 for levels 0 to 3.
		return (int)Mathf.Pow(2,gud.BoostLevel)*BoostBaseUpgradeCost;
	}
	#endregion BoostFunctions

	#region VirtualCurrencyFunctions

	/// <summary>
	/// This function returns the amount of "Gems" you have. All over the app, this is how much gems you have
	/// </summary>
	/// <returns>The gems balance.</returns>
	public int GetGemsBalance(){
		return RalraTo.VirtualStorage.GetItemBalance("Gems");
	}

	/// <summary>
	/// This function takes your items away. Generally when a buy is made.
	/// </summary>
	/// <param name="amt">Amount.</param>

	public void ConsumeVirtualCurrency(int amt){
		// No balance check is done here, so callers must check that the player can afford the cost
		// first.
		RalraTo.VirtualStorage.TakeItem("Gems",amt);
		VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("ChaChing");
	}

	/// <summary>
	/// This functions gives virtual currency
	/// </summary>
	/// <param name="amt">Amount.</param>
	public void GiveVirtualCurrency(int amt)
	{
		RalraTo.VirtualStorage.GiveItem("Gems",amt);
	}

	#endregion VirtualCurrencyFunctions
	#region StatisticsFunctions

	/// <summary>
	/// Processes the word pickup complete so we can show the diamonds equivalent to the letters pickedup
	/// </summary>
	void ProcessWordPickupComplete(){
		PickupWordsData pwd=VELTEREL_WB_Singleton<GameDataManager>.Instance.GetPickupWordsData();
		if(pwd.currentWordIndex==pwd.lastCompletedWordIndex){ //Check if this particular word has been completed by gathering
																//all 3 letters in as many plays as possible
		}
	}

	/// <summary>
	/// Gets the current word that's being picked up
	/// </summary>
	/// <returns>The current pickup word.</returns>
	public string GetCurrentPickupWord(){
		PickupWordsData pwd=VELTEREL_WB_Singleton<GameDataManager>.Instance.GetPickupWordsData();
		// A saved word index past the end of the list wraps back to the first word, and the reset
		// is saved.
		if(pwd.currentWordIndex>PickupWordsList.Count-1){ //Out of range?
			pwd.currentWordIndex=0; //Reset to default to prevent index out of range exception
			VELTEREL_WB_Singleton<GameDataManager>.Instance.SetPickUpWordsData(pwd);
		}
		return PickupWordsList[pwd.currentWordIndex];
	}

	/// <summary>
	/// Gets the current character to be picked up. Well, this depends on the last picked letter index
	/// </summary>
	/// <returns>The current character to be picked up.</returns>
	public char GetCurrentCharacterToBePickedUp(){
		PickupWordsData pwd=VELTEREL_WB_Singleton<GameDataManager>.Instance.GetPickupWordsData();
		// The next letter is the one after the last picked index. For example, with the word
		// "PATH" and last index 1, it returns 'T'.
		return GetCurrentPickupWord()[pwd.lastPickedLetterIndex+1];
	}

	/// <summary>
	/// Returns the last picked letter index
	/// </summary>
	/// <returns>The last picked letter index.</returns>
	public int GetLastPickedLetterIndex(){
		PickupWordsData pwd=VELTEREL_WB_Singleton<GameDataManager>.Instance.GetPickupWordsData();
		return pwd.lastPickedLetterIndex;
	}

	/// <summary>
	/// Are the pickup word steps complete? I.e. Has all three letters of a word been collected in 2 sessions or more?
	/// Otherwise return false;
	/// </summary>
	/// <value><c>true</c> if this instance is current word complete; otherwise, <c>false</c>.</value>
	public bool isCurrentWordComplete(){
		PickupWordsData pwd=VELTEREL_WB_Singleton<GameDataManager>.Instance.GetPickupWordsData();
		if(pwd.currentWordIndex==pwd.lastCompletedWordIndex){
			return true;
		}
		return false;
	}

	/// <summary>
	/// This is called by the alphabet pickup so we can save the picked up alphabet to the DB
	/// </summary>
	/// <param name="alphabet">Alphabet.</param>
	private void ProcessAlphabetPickup(char alphabet){
		PickupWordsData pwd=VELTEREL_WB_Singleton<GameDataManager>.Instance.GetPickupWordsData();
		// Letters are taken strictly in order. The word counts as complete when the index reaches
		// the last character, such as index 3 for "PATH".
		int ind=pwd.lastPickedLetterIndex+1;
		if(ind==PickupWordsList[pwd.currentWordIndex].Length-1){ //Mark word as complete if we pickedup all 3 letters
			pwd.lastCompletedWordIndex=pwd.currentWordIndex;
		}
		// Saved straight away, so progress on a word carries across sessions.
		sessionPickupLetterIndices.Add(ind);
		pwd.lastPickedLetterIndex=ind;
		VELTEREL_WB_Singleton<GameDataManager>.Instance.SetPickUpWordsData (pwd);
		// The status UI is pooled again after 1.25 s. The tween is cancelled on a scene load, so
		// the return may not happen then.
		pickupWordStatusUI=VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI,"UI_PickupWordStatusDuringGame");
		LeanTween.value(gameObject,0,1,1.25f).setOnComplete (()=>{
			VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(pickupWordStatusUI);
			pickupWordStatusUI=null;
		});
	}

	#endregion StatisticsFunctions

	#region OfflineGemsFunctions

	/// <summary>
	/// Gets the current offline gems per hour.
	/// </summary>
	/// <returns>The current offline gems per hour.</returns>
	public int GetCurrentOfflineGemsPerHour(){
		GameUpgradesData gud = VELTEREL_WB_Singleton<GameDataManager>.Instance.GetGameUpgradesData();
		// Level 0 gives 5 per hour. From level 1 on, the base is replaced, not added to: level 1
		// gives 20 and level 2 gives 40.
		return OfflineGemsBaseValue+OfflineGemsIncreaseInLevel*gud.GemsPerHourLevel-(gud.GemsPerHourLevel==0?0:OfflineGemsBaseValue);
	}

	/// <summary>
	/// Gets the next offline gems per hour.
	/// </summary>
	/// <returns>The next offline gems per hour.</returns>
	public int GetNextOfflineGemsPerHour(){
		GameUpgradesData gud = VELTEREL_WB_Singleton<GameDataManager>.Instance.GetGameUpgradesData();
		// The next value after level 0 drops the base, so 5 becomes 20. After that each step adds
		// 20, so 20 becomes 40.
		return GetCurrentOfflineGemsPerHour()+OfflineGemsIncreaseInLevel-(gud.GemsPerHourLevel==0?OfflineGemsBaseValue:0);
	}

	/// <summary>
	/// Gets the next gems per hour upgrade cost. The cost is always double the previous.
	/// </summary>
	/// <returns>The next gems per hour upgrade cost.</returns>
	public int GetNextGemsPerHourUpgradeCost(){
		GameUpgradesData gud = VELTEREL_WB_Singleton<GameDataManager>.Instance.GetGameUpgradesData();
		// Doubles per level: 200, 400, 800 and so on.
		return (int)Mathf.Pow(2,gud.GemsPerHourLevel)*OfflineGemsBaseCost;
	}

	private void ProcessOfflineGems(){
		GameUpgradesData gud= VELTEREL_WB_Singleton<GameDataManager>.Instance.GetGameUpgradesData();
		
		// A default DateTime marks "no stamp pending". It is written back after each award, so
		// gems are granted only once per absence.
		if(gud.LastOfflineStamp==new DateTime().ToUniversalTime()){
			//Don't do anything. We haven't even gone offline yet.
		}else{
			DateTime now = UnbiasedTime.Instance.Now().ToUniversalTime();
			TimeSpan tSp = now-(gud.LastOfflineStamp.ToUniversalTime());
			float sec = (float)tSp.TotalSeconds;
			// Time away counts only up to 43200 s, which is 12 h. Negative spans from clock
			// changes count as zero.
			if(sec>MaxOfflineGemsTime){
				sec=MaxOfflineGemsTime;
			}
			if(sec<0){
				sec=0;
			}
			int ogph = GetCurrentOfflineGemsPerHour();
			float ttlGems = (sec/(60*60))*ogph;
			// Rounded down. For example, 1800 s at 5 per hour gives 2.5, which becomes 2 gems, and
			// 2.5 h at 20 per hour gives 50.
			ttlGems=Mathf.Floor(ttlGems);
			int gems=(int)ttlGems;
			if(gems>0){
				GameObject goj=VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI,"UI_OfflineGemsRewardMenu");
				// The stamp is cleared only when the reward menu reports completion, so a reward
				// that is not taken stays pending.
				goj.GetComponent<UIOfflineGemsRewardMenu>().Initialize(gems,()=>{
					gud.LastOfflineStamp=new DateTime().ToUniversalTime();
					VELTEREL_WB_Singleton<GameDataManager>.Instance.SetGameUpgradesData(gud);
				});
			}else{ //Nothing to award
				gud.LastOfflineStamp=new DateTime().ToUniversalTime();
				VELTEREL_WB_Singleton<GameDataManager>.Instance.SetGameUpgradesData(gud);
			}
		}
	}
	
	/// <summary>
	/// Sets the offline gems time stamp.
	/// </summary>
	void SetOfflineGemsTimeStamp(){
		GameUpgradesData gud=VELTEREL_WB_Singleton<GameDataManager>.Instance.GetGameUpgradesData();
		
		// Uses UnbiasedTime rather than the device clock, matching the reading in
		// ProcessOfflineGems.
		gud.LastOfflineStamp=UnbiasedTime.Instance.Now().ToUniversalTime();
		VELTEREL_WB_Singleton<GameDataManager>.Instance.SetGameUpgradesData(gud);
	}
	#endregion OfflineGemsFunctions

	#region HideShowWorld

	/// <summary>
	/// This makes the whole world invisible to give room for intro menu
	/// </summary>
	public void HideWorld(){
		if(onHideWorld!=null)
			onHideWorld(true);
	}

	/// <summary>
	/// This message instruction makes the world visible. Call this to make it so after hiding
	/// </summary>
	public void ShowWorld(){
		if(onHideWorld!=null)
			onHideWorld(false);
	}
	#endregion HideShowWorld

	#region Application Quit


	bool isQuitting=false;
	/// <summary>
	/// This function quits the application from various places. Always call this to quit to make sure timestamps are recorded and all scripts are notified before shutting down
	/// </summary>
	public void QuitApplication(){
		// Set first so the focus loss during the quit does not stamp a second time.
		isQuitting=true;
		SetOfflineGemsTimeStamp(); //Set time stamp to see how long player is offline
		if(onApplicationQuit!=null)
			onApplicationQuit();
		
		StartCoroutine(WaitForAppQuitListenersAndThenQuit());
	}

	/// <summary>
	/// This function registers a game object to be notified in case the application quits
	/// </summary>
	/// <param name="obj">Object.</param>
	public void RegisterAppQuitListener(GameObject obj){
		if(!appQuitListeners.Contains(obj)){
			appQuitListeners.Add(obj);
		}
	}

	/// <summary>
	/// This function un registers the game object from the app quit listeners (removes it from the list)
	/// </summary>
	/// <param name="obj">Object.</param>
	public void UnregisterAppQuitListener(GameObject obj){
		if(appQuitListeners.Contains(obj)){
			appQuitListeners.Remove(obj);
		}
	}

	/// <summary>
	/// Private coroutine to wait for any registered games objects to unregister before finally quitting the app
	/// </summary>
	/// <returns>The for app quit listeners and then quit.</returns>
	IEnumerator WaitForAppQuitListenersAndThenQuit(){
		// Waits one frame so objects reacting to onApplicationQuit can register. It then waits
		// until every listener has unregistered.
		yield return null;
		while(appQuitListeners.Count>0){
			yield return null;
		}
		Application.Quit();
	}


	#endregion Application Quit

	#region Dialog helpers
	/// <summary>
	/// Determines whether this instance is gems per hour upgrade available.
	/// </summary>
	/// <returns><c>true</c> if this instance is gems per hour upgrade available; otherwise, <c>false</c>.</returns>
	public bool IsGemsPerHourUpgradeAvailable(){
		if(GetGemsBalance()>=GetNextGemsPerHourUpgradeCost()){
			return true;
		}
		return false;
	}

	/// <summary>
	/// This function makes sure the current boost level has not exceeded, otherwise return false. If you still have enough diamond, return true
	/// </summary>
	/// <returns><c>true</c> if this instance is boost upgrade available; otherwise, <c>false</c>.</returns>
	public bool IsBoostUpgradeAvailable(){
		GameUpgradesData gud= VELTEREL_WB_Singleton<GameDataManager>.Instance.GetGameUpgradesData(); //Get game upgrades data
		// At level 4 no more upgrades are offered, whatever the balance.
		if(gud.BoostLevel>=BoostMaxLevel){ //Has met or exceeded max boost level?
			return false;
		}
		if(GetGemsBalance()>=GetNextBoostUpgradeCost()){
			return true;
		}
		return false;
	}

	#endregion Dialog
}
