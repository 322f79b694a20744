using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Singleton holding the named counters. Every change is saved at once through GameDataManager, and
/// saved data is reloaded whenever a save update is announced.
/// </summary>
public class GameStatistics:VELTEREL_WB_Singleton<GameStatistics>,IInitCallBack{
	#region Statistics
	public const string PLAY_TIME="STAT_PLAY_TIME";
	public const string HIGHSCORE="STAT_HIGHSCORE";
	public const string PLAY_COUNT="STAT_PLAY_COUNT";
	public const string DIAMONDS_COLLECTED="STAT_DIAMONDS_COLLECTED";

	private Dictionary<string, GameStat> statsDict=new Dictionary<string, GameStat>();
	private GameStat tempStat; //Temporarily holds a stat that cannot be edited directly

	public delegate void GameStatisticEvent(string statID, GameStat stat, int amountAdded);
	//Anything that is shown when game stat updated
	public static event GameStatisticEvent gameStatUpdated;
	#endregion Statistics

	#region IInitCallBack implementation

	public void Init (System.Action callBack)
	{
		// Stats must be defined before loading, because loading only fills IDs that already exist.
		DefineStatistics(); //Create a dict of available stats in the game
		LoadStats(); //Load saved stats
		InitComplete();
		callBack();
	}

	void InitComplete(){
		UISplashScreen.UnRegisterSingleton(gameObject);
	}
	#endregion

	#region Events
	void OnEnable(){
		//Subscribe to this event. When game data has been saved, load back the stats saved.
		GameDataManager.gameSaveUpdated+=HandlegameSaveUpdated;

		LevelLoader.beforeLevelLoad+=HandlebeforeLevelLoad;
	}

	void OnDisable(){
		//Unsubscribe from the events subscribed in OnEnable.
		GameDataManager.gameSaveUpdated-=HandlegameSaveUpdated;

		LevelLoader.beforeLevelLoad-=HandlebeforeLevelLoad;
	}

	void HandlebeforeLevelLoad (string levelName)
	{
		// Adds the whole seconds spent in the level that is ending. Fractions are dropped, so 59.9
		// s counts as 59.
		IncreaseStat(PLAY_TIME,(int)Time.timeSinceLevelLoad);
	}

	void HandlegameSaveUpdated ()
	{
		//Load back the stats saved
		LoadStats();
	}
	#endregion Events

	#region StatisticsLogic
	/// <summary>
	/// Defines game statistics that need to always exist and initializes them with default values. This is necessary so we can pull up any statistics anywhere, anytime
	/// </summary>
	private void DefineStatistics(){
		// Runs once: Dictionary.Add throws on a duplicate ID, so calling this again would fail.
		CreateNewStat(HIGHSCORE,"Highscore",0);
		CreateNewStat(PLAY_COUNT,"Play Count",0);
		CreateNewStat(PLAY_TIME,"Time Played",0,false);
		CreateNewStat(DIAMONDS_COLLECTED,"Diamonds Collected",0);
	}

	/// <summary>
	/// Creates a new stat and adds it to the dictionary for easy access and indexing
	/// </summary>
	/// <param name="ID">I.</param>
	/// <param name="Descr">Descr.</param>
	/// <param name="count">Count.</param>
	/// <param name="visible">If set to <c>true</c> visible.</param>
	/// <param name="IconID">Icon I.</param>
	private void CreateNewStat(string ID, string Descr, int count, bool visible=true, string IconID=""){
		GameStat stat = new GameStat(ID,Descr,count,IconID,visible);
		statsDict.Add(ID,stat);
	}

	/// <summary>
	/// Loads the stats saved already from the last time the app was played and assigns them in case any value exists in DB
	/// </summary>
	private void LoadStats(){
		Dictionary<string, GameStat> gameStats = VELTEREL_WB_Singleton<GameDataManager>.Instance.GetGameStats();
		if(gameStats!=null){
			foreach(KeyValuePair<string,GameStat> de in gameStats){
				// Saved entries for IDs that are not defined here are ignored, and dropped at the
				// next save.
				if(statsDict.ContainsKey(de.Key)){
					statsDict[de.Key].SetCount(de.Value.Count);
				}
			}
		}
		// Writes the merged set back, so a missing save gets the defaults.
		SaveStats();
	}

	/// <summary>
	/// This function makes the current stats state permanent
	/// </summary>
	private void SaveStats(){
		VELTEREL_WB_Singleton<GameDataManager>.Instance.SaveStats(statsDict);
	}

	/// <summary>
	/// This function increases the stat count for a particular stat name
	/// </summary>
	/// <param name="ID">I.</param>
	/// <param name="amount">Amount.</param>
	private void IncreaseStat(string ID, int amount){
		// An unknown ID changes nothing and raises no event, but the stats are still saved.
		if(statsDict.ContainsKey(ID)){
			statsDict[ID].IncreaseStatValue(amount);
			if(gameStatUpdated!=null)
				gameStatUpdated(ID,statsDict[ID],amount);
		}
		SaveStats();
	}
	#endregion Statistics

	#region APIFunctions
	/// <summary>
	/// Logs the stat by increasing it by the amount always. Say time played and distance walked. 
	/// </summary>
	/// <param name="statID">Stat I.</param>
	/// <param name="amountIncrease">Amount increase.</param>
	public void LogIncreasingStat(string statID, int amountIncrease){
		IncreaseStat(statID,amountIncrease);
	}

	/// <summary>
	/// Logs the stat if the amount passed is more than the current stat count vaue in record
	/// </summary>
	/// <param name="statID">Stat I.</param>
	/// <param name="amount">Amount.</param>
	public void LogMaxStat(string statID, int amount){
		if(statsDict.ContainsKey(statID)){
			// Only raises the stored value, yet listeners are told even when the amount did not
			// beat the record.
			if(amount>statsDict[statID].Count){
				statsDict[statID].SetCount(amount);
			}
			if(gameStatUpdated!=null)
				gameStatUpdated(statID,statsDict[statID],amount);
		}
		SaveStats();
	}

	/// <summary>
	/// Logs the stat if the amount passed is lower than the current stat count value in record
	/// </summary>
	/// <param name="statID">Stat I.</param>
	/// <param name="amount">Amount.</param>
	public void LogMinStat(string statID, int amount){
		// Listeners are told only when the value was actually lowered.
		if(statsDict.ContainsKey(statID) && amount<statsDict[statID].Count){
			statsDict[statID].SetCount(amount);
			if(gameStatUpdated!=null)
				gameStatUpdated(statID,statsDict[statID],amount);
		}
		SaveStats();
	}

	/// <summary>
	/// This function resets a stat value to zero
	/// </summary>
	/// <param name="statID">Stat I.</param>
	public void ResetStatValue(string statID){
		if(statsDict.ContainsKey(statID)){
			statsDict[statID].SetCount(0);
		}
		SaveStats();
	}

	/// <summary>
	/// This function returns the specified stat's count value
	/// </summary>
	/// <returns>The stat value.</returns>
	/// <param name="statID">Stat I.</param>
	public int GetStatValue(string statID){
		if(statsDict.ContainsKey(statID)){
			return statsDict[statID].Count;
		}
		// An unknown ID reads as 0, the same as a defined stat that was never increased.
		return 0;
	}

	/// <summary>
	/// Gets the game stat.
	/// </summary>
	/// <returns>The game stat.</returns>
	/// <param name="statID">Stat I.</param>
	public GameStat GetGameStat(string statID){
		if(statsDict.ContainsKey(statID)){
			return statsDict[statID];
		}
		// Returns null for an unknown ID, so callers must check.
		return null;
	}
	#endregion APIFunctions
}

/// <summary>
/// Serializable so the stats dictionary can be handed to GameDataManager for saving.
/// </summary>
[System.Serializable]
public class GameStat{
	private string statID; //Name of the stat so we can index it
	private string statDescr; //Description of the stat to be displayed to the player
	private int statCount; //How many of that stat resides in the database
	private string statIconID; //The icon of this stat. This refers to a resource in local storage
	private bool isVisible; //Is this stat visible publicly. Certain stats might be added that should not be publicly viewable. Good for internal metrics

	public GameStat(string id, string descr, int count, string iconID, bool visible=true){
		this.statID=id;
		this.statDescr=descr;
		this.statCount=count;
		this.statIconID=iconID;
		this.isVisible=visible;
	}

	public string ID{
		get{return statID;}
	}

	public string Description {
		get {return statDescr;}
	}

	public int Count {
		get {return statCount;}
	}

	public string IconID {
		get {return statIconID;}
	}

	public bool IsVisible {
		get {return isVisible;}
	}

	/// <summary>
	/// Increase the count of this stat
	/// </summary>
	/// <param name="amount">Amount.</param>
	public void IncreaseStatValue(int amount){
		// No lower bound here, so a negative amount can take the count below zero.
		this.statCount+=amount;
	}

	/// <summary>
	/// Decrease the count of this stat
	/// </summary>
	/// <param name="amount">Amount.</param>
	public void DecreaseStatValue(int amount){
		this.statCount-=amount;
		// Clamped so a decrease never leaves the count negative. For example, 3 minus 5 gives 0.
		if(this.statCount<0){
			this.statCount=0;
		}
	}

	/// <summary>
	/// Set the value of the stat by overriding only
	/// </summary>
	/// <param name="c">C.</param>
	public void SetCount(int c){
		this.statCount=c;
	}
}
