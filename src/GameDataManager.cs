/*
 * Keeps the player's persistent progress (highscore, stats, currency and item balances, character
 * unlocks, objectives, word pickup and upgrade data) in memory, and writes it as BSON to one file
 * under Application.persistentDataPath. Init first resets everything to defaults, then either
 * loads the file or writes a fresh one. Loading deserializes a SaveData and merges it onto those
 * defaults through LoadSaveData. If reading fails, the file is deleted and rewritten. Most setters
 * save at once, while currency updates schedule a delayed save through a coroutine that Save
 * cancels. Each Save raises gameSaved afterwards.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using System;
using RalraTo;
using UnityEngine;
using System.Collections;
using System.Linq;

/// <summary>
/// Collections other than the reward ID list stay null until InitDataManager runs, so Init must be
/// called before any getter or setter is used.
/// </summary>
public class GameDataManager : VELTEREL_WB_Singleton<GameDataManager>, IInitCallBack
{
    /// <summary>
    /// The leading slash is needed because this is appended straight to
    /// Application.persistentDataPath, which has no trailing separator.
    /// </summary>
    const string SaveFileName = "/MPData.MPS";

    /// <summary>
    /// Setup runs synchronously, so callBack fires only after the save file has been loaded or
    /// created; a null callBack throws here.
    /// </summary>
    public void Init(Action callBack)
    {
        InitDataManager();
        InitComplete();
        callBack.Invoke();
    }

    void InitComplete()
    {
        // Unregister Splash Screen
        UISplashScreen.UnRegisterSingleton(gameObject);
    }

    /// <summary>
    /// Defaults are built before loading so LoadSaveData can merge onto them: anything the file
    /// lacks, such as a character it never saw, keeps its default value.
    /// </summary>
    public void InitDataManager()
    {
        //Set Defaults
        highscore = 0;
        gameStats = new Dictionary<string, GameStat>();
        gameObjectives = new Dictionary<string, VELTEREL_DR_Objective>();
        _pickupWordsData = new PickupWordsData();
        _gameUpgradesData = new GameUpgradesData();

        //Init characters data
        InitCharactersData();
        //Init Currency Details
        InitCurrencyDetails();
        //Init Virtual Item Details
        InitVirtualItemsDetails();

        //Save file found,  load it
        if (File.Exists(Application.persistentDataPath + SaveFileName))
        {
            Load();
        }
        //Save not found, create new one
        else
        {
            // With no file yet, this writes the defaults just set up.
            Save();
        }
    }

    /// <summary>
    /// Save to the file as BSON using the Newtonsoft Library.
    /// </summary>
    public void Save()
    {
        // Stopping the coroutine if game was saved outside the auto-save sequence
        if (isBusyWaitingForAutoSave && autoSaveCoroutine != null) StopCoroutine(autoSaveCoroutine);

        // isBusySaving blocks AutoSaveIn for the duration of the write; clearing the waiting flag
        // lets a later update schedule a new delayed save.
        isBusyWaitingForAutoSave = false;
        isBusySaving = true;
        //Save not found, create new file
        if (!File.Exists(Application.persistentDataPath + SaveFileName))
        {
            //Set Defaults
            highscore = 0;
            // When the file does not exist, in-memory data is replaced by defaults before writing;
            // after the corrupt-file path in Load deletes the file, this is what turns the rewrite
            // into a fresh default save.
            gameStats = new Dictionary<string, GameStat>();
            gameObjectives = new Dictionary<string, VELTEREL_DR_Objective>();
            _pickupWordsData = new PickupWordsData();
            _gameUpgradesData = new GameUpgradesData();
            //Init characters data
            InitCharactersData();
            //Init Currency Details
            InitCurrencyDetails();
            //Init Virtual Item Details
            InitVirtualItemsDetails();
        }

        //Creat save class, and save data.
        SaveData s = new SaveData();
        // SaveData takes references to the live collections rather than copies, which works
        // because they are serialized immediately below.
        s.Highscore = highscore;
        s.GameStats = gameStats;
        s.currencyDataList = currencyDataList;
        s.virtualItemsData = virtualItemsDataList;
        s.RewardNotificationIDList = _rewardNotificationIDList;
        s.playerCharacterData = _playerCharacterData;
        s.GameObjectives = gameObjectives;
        s.pickupWordsData = _pickupWordsData;
        s.gameUpgradesData = _gameUpgradesData;

        //Create new file, and save
        using (StreamWriter sw = new StreamWriter(File.Create(Application.persistentDataPath + SaveFileName)))
        {
            // CloseOutput is false so the BSON writer leaves closing the stream to the enclosing
            // StreamWriter's using block.
            using (BsonWriter bw = new BsonWriter(sw.BaseStream) { CloseOutput = false })
            {
                JsonSerializer serializer = new JsonSerializer();
                serializer.Serialize(bw, s);
            }
        }

        // gameSaved is raised only after the file has been fully written.
        isBusySaving = false;
        if (gameSaved != null) gameSaved();
    }

    /// <summary>
    /// Load the BSON file using the Newtonsoft Library.
    /// </summary>
    public void Load()
    {
        //Save found, load and deserialize into SaveData class
        if (File.Exists(Application.persistentDataPath + SaveFileName))
        {
            // Create File Stream to read File from Directory
            using (StreamWriter sr = new StreamWriter(File.Open(Application.persistentDataPath + SaveFileName, FileMode.Open)))
            {
                // Any exception from deserializing or from LoadSaveData lands in the catch.
                // Because the file is deleted there first, the following Save finds no file and
                // writes defaults, discarding any values already merged.
                try
                {
                    // Create BsonReader to Convert BSON to Object Type.
                    using (BsonReader reader = new BsonReader(sr.BaseStream) { CloseInput = false })
                    {
                        JsonSerializer serializer = new JsonSerializer();
                        var sdata = serializer.Deserialize<SaveData>(reader);

                        //Deserialized successfully, load save data
                        LoadSaveData(sdata);
                    }
                }
                catch (Exception ex)
                {
                    //Error loading, overwite the file
                    Debug.Log("Error loading save file! Overwriting new one..." + ex.Message);

                    //Close reader
                    sr.Close();
                    //Delete File
                    File.Delete(Application.persistentDataPath + SaveFileName);
                    //Reset Data
                    ResetData();
                    //Overwrite data.
                    Save();
                }
            }
        }
        else
        {
            // Same outcome as InitDataManager's missing-file branch: a fresh file is written.
            Debug.LogWarning("******* SAVE FILE NOT FOUND, SAVING A NEW FILE***********");
            Save();
        }
    }

    /// <summary>
    /// Merges rather than replaces. The highscore is always taken; upgrades and word data only when
    /// present; objectives are replaced or emptied; characters are copied key by key; stats only
    /// when non-empty; currencies and items are matched by ID; reward IDs only when non-empty.
    /// </summary>
    void LoadSaveData(SaveData sdata)
    {
        highscore = sdata.Highscore;

        if (sdata.gameUpgradesData != null)
        {
            _gameUpgradesData = sdata.gameUpgradesData;
            // ToUniversalTime converts a Local or Unspecified value and leaves a Utc one
            // unchanged, so the stored stamp is always held in UTC after loading.
            _gameUpgradesData.LastOfflineStamp =
                _gameUpgradesData.LastOfflineStamp.ToUniversalTime();
        }

        if (sdata.pickupWordsData != null)
        {
            _pickupWordsData = sdata.pickupWordsData;
        }


        if (sdata.GameObjectives != null)
        {
            gameObjectives = sdata.GameObjectives;
        }
        else
        {
            gameObjectives = new Dictionary<string, VELTEREL_DR_Objective>();
        }

        if (sdata.playerCharacterData != null)
        {
            // The selected ID is copied as saved, without checking that it exists in the unlock
            // dictionary.
            _playerCharacterData.CurrentSelectedCharacterID = sdata.playerCharacterData.CurrentSelectedCharacterID;

            // Only keys returned by GetAllCharacterNames are copied. Saved entries for other keys
            // are dropped, and characters absent from the save keep the lock state set by
            // InitCharactersData.
            List<string> characterNames = VELTEREL_WB_Singleton<CharacterDataManager>.Instance.GetAllCharacterNames();
            for (int i = 0; i < characterNames.Count; i++)
            {
                if (sdata.playerCharacterData.CharacterUnlockDataDict.ContainsKey(characterNames[i]))
                {
                    _playerCharacterData.CharacterUnlockDataDict[characterNames[i]] =
                        sdata.playerCharacterData.CharacterUnlockDataDict[characterNames[i]];
                }
            }
        }


        //Check if game stats are initialised
        if (sdata.GameStats != null && sdata.GameStats.Count > 0)
        {
            // An empty saved dictionary is treated like a missing one and gives a fresh empty
            // dictionary.
            gameStats = sdata.GameStats;
        }
        else
        {
            gameStats = new Dictionary<string, GameStat>();
        }

        //Check if currency balance are initialised
        if (sdata.currencyDataList != null && sdata.currencyDataList.Count > 0)
        {
            // Entries are looked up by ID, so order in the file does not matter, but only indices
            // below the saved count are searched. For example, with defaults [Gems] and saved
            // [Gems:120], index 0 finds Gems and the saved object replaces the default, giving a
            // balance of 120. Saved IDs not among the defaults are ignored.
            for (int i = 0; i < currencyDataList.Count; i++)
            {
                if (i < sdata.currencyDataList.Count)
                {
                    CurrencyData cd = currencyDataList[i];
                    CurrencyData result = sdata.currencyDataList.FirstOrDefault(p => p.virtualCurrencyID.Equals(cd.virtualCurrencyID));
                    if (result != null)
                    {
                        currencyDataList[i] = result;
                    }
                }
            }
        }
        else
        {
            InitCurrencyDetails();
        }

        //Check if virtual items balance are initialised
        if (sdata.virtualItemsData != null && sdata.virtualItemsData.Count > 0)
        {
            // Uses the same index-bounded, ID-matched merge as currencies, with saved items
            // replacing the default objects.
            for (int i = 0; i < virtualItemsDataList.Count; i++)
            {
                if (i < sdata.virtualItemsData.Count)
                {
                    VirtualItemsData vid = virtualItemsDataList[i];
                    VirtualItemsData result = sdata.virtualItemsData.FirstOrDefault(p => p.virtualItemID.Equals(vid.virtualItemID));
                    if (result != null)
                    {
                        virtualItemsDataList[i] = result;
                    }
                }
            }
        }
        else
        {
            InitVirtualItemsDetails();
        }

        //Check if Reward notification IDS are Initialised.
        if (sdata.RewardNotificationIDList != null && sdata.RewardNotificationIDList.Count > 0)
        {
            // A missing or empty saved list keeps the current list, which starts empty.
            _rewardNotificationIDList = sdata.RewardNotificationIDList;
        }
    }

    /// <summary>
    /// The PlayerCharacterData object is reused if present, but its unlock dictionary is always
    /// rebuilt from CharacterDataManager.
    /// </summary>
    void InitCharactersData()
    {
        if (_playerCharacterData == null)
        {
            _playerCharacterData = new PlayerCharacterData();
        }

        _playerCharacterData.CharacterUnlockDataDict = new Dictionary<string, bool>();

        List<CharacterData> characters = VELTEREL_WB_Singleton<CharacterDataManager>.Instance.GetAllCharactersData();

        // Needs at least one character, or indexing throws. For example, characters [A, B, C] give
        // selection A and {A:true, B:false, C:false}; a duplicate ID makes Add throw.
        _playerCharacterData.CurrentSelectedCharacterID = characters[0].ID;

        for (int i = 0; i < characters.Count; i++)
        {
            //Unlock first character by default
            if (i == 0)
            {
                _playerCharacterData.CharacterUnlockDataDict.Add(characters[i].ID, true);
            }
            //Lock all other characters
            else
            {
                _playerCharacterData.CharacterUnlockDataDict.Add(characters[i].ID, false);
            }
        }
    }

    void InitCurrencyDetails()
    {
        if (currencyDataList == null)
        {
            currencyDataList = new List<CurrencyData>();
        }
        // Clearing keeps repeated calls from adding a second Gems entry; Gems at 0 is the only
        // currency.
        currencyDataList.Clear();
        AddNewCurrencyEntry("Gems", 0);
    }

    /// <summary>
    /// The remove-ads item is the only virtual item, starting at 0; clearing first keeps this from
    /// adding a duplicate on repeated calls.
    /// </summary>
    void InitVirtualItemsDetails()
    {
        if (virtualItemsDataList == null)
        {
            virtualItemsDataList = new List<VirtualItemsData>();
        }
        virtualItemsDataList.Clear();
        AddNewVirtualItemEntry(VirtualAssets.REMOVE_ADS_PRODUCT_ID, 0);
    }

    private void AddNewVirtualItemEntry(string id, int balance)
    {
        virtualItemsDataList.Add(new VirtualItemsData(id, balance));
    }

    void AddNewCurrencyEntry(string id, int balance)
    {
        currencyDataList.Add(new CurrencyData(id, balance));
    }

    public Dictionary<string, GameStat> GetGameStats()
    {
        if (gameStats != null)
        {
            // Returns a new dictionary holding the same values, so callers can add or remove keys
            // without touching the stored set; it returns null before initialization.
            return new Dictionary<string, GameStat>(gameStats);
        }
        return null;
    }

    public List<GameStat> GetGameStatsList()
    {
        if (gameStats != null)
        {
            return new List<GameStat>(gameStats.Values);
        }
        Debug.Log("Stats null?");
        return null;
    }

    public void SaveStats(Dictionary<string, GameStat> stats)
    {
        // Only swaps the reference; the stats reach disk on the next Save.
        gameStats = stats;
    }


    /// <summary>
    /// Creates a new save from the current information in the GameDataManager.
    /// </summary>
    /// <returns></returns>
    public SaveData CreateNewSaveFromCurrent()
    {
        // The returned SaveData shares the manager's live collections rather than copies.
        SaveData s = new SaveData();

        s.Highscore = highscore;
        s.GameStats = gameStats;
        s.currencyDataList = currencyDataList;
        s.virtualItemsData = virtualItemsDataList;
        s.playerCharacterData = _playerCharacterData;
        s.pickupWordsData = _pickupWordsData;

        return s;
    }

    /// <summary>
    /// OverWrite the current save with the given one. It will save all the information
    /// from the current save.
    /// </summary>
    /// <param name="saveData"></param>
    public void OverWriteSaveData(SaveData saveData)
    {
        // LoadSaveData merges the given data and Save writes it, which raises gameSaved before
        // gameSaveUpdated fires below.
        LoadSaveData(saveData);
        Save();

        // Copying the event to a local first means a handler removed between the null check and
        // the call cannot cause a null invocation.
        var sus = gameSaveUpdated;
        if (sus != null) sus();
    }

    /// <summary>
    /// An empty list is rebuilt first, and an unknown ID changes nothing. The delayed save is
    /// scheduled either way, so several updates within five seconds are written together: changes
    /// at t=0 and t=2 are both saved at about t=5.
    /// </summary>
    public void UpdateCurrencyDetails(RalraTo.VirtualItem currency, int balance)
    {
        if (currencyDataList == null || currencyDataList.Count == 0)
        {
            InitCurrencyDetails();
        }

        CurrencyData cd = currencyDataList.Find(p => p.virtualCurrencyID.Equals(currency.ItemID));
        if (cd != null)
        {
            cd.balance = balance;
        }

        AutoSaveIn(5);
    }

    /// <summary>
    /// Only the in-memory balance changes here; it reaches disk with whatever Save runs next.
    /// </summary>
    public void UpdateVirtualItemDetails(VirtualItem virtualGood, int balance)
    {
        if (virtualItemsDataList == null || virtualItemsDataList.Count == 0)
        {
            InitVirtualItemsDetails();
        }

        VirtualItemsData vd = virtualItemsDataList.Find(p => p.virtualItemID.Equals(virtualGood.ItemID));
        if (vd != null)
        {
            vd.balance = balance;
        }
    }

    public List<CurrencyData> GetAllCurrencyData()
    {
        // Shallow copy: the list is new, but the CurrencyData objects are the stored ones, so
        // changing a balance on them changes manager state.
        return new List<CurrencyData>(currencyDataList);
    }

    public List<VirtualItemsData> GetAllVirtualItemsData()
    {
        return new List<VirtualItemsData>(virtualItemsDataList);
    }

    public List<string> GetRewardNotificationIDS()
    {
        // Returns the live list, so changes by callers affect what is saved.
        return _rewardNotificationIDList;
    }

    public void SetRewardID(string id)
    {
        // Duplicate IDs are ignored, but the file is written either way.
        if (!_rewardNotificationIDList.Contains(id))
        {
            _rewardNotificationIDList.Add(id);
        }
        Save();
    }

    public void SetHighscore(int hs)
    {
        // Only a strictly higher score is stored and saved; an equal score does nothing.
        if (hs > GetHighscore())
        {
            highscore = hs;
            Save();
        }
    }

    public int GetHighscore()
    {
        return highscore;
    }

    public PlayerCharacterData GetPlayerCharacterData()
    {
        // Returns the live object; edits to it are persisted by the next Save.
        return _playerCharacterData;
    }

    public void SetPlayerCharacterData(PlayerCharacterData pcd)
    {
        _playerCharacterData = pcd;
        Save();
    }

    public void SetCharacterBought(string cid)
    {
        // Unknown IDs are ignored and trigger no save.
        if (_playerCharacterData.CharacterUnlockDataDict.ContainsKey(cid))
        {
            _playerCharacterData.CharacterUnlockDataDict[cid] = true;
            Save();
        }
    }

    public string GetCurrentSelectedCharacter()
    {
        return _playerCharacterData.CurrentSelectedCharacterID;
    }

    public void SetCurrentSelectedCharacter(string cid)
    {
        // Any ID present in the dictionary is accepted, whether or not it is unlocked.
        if (_playerCharacterData.CharacterUnlockDataDict.ContainsKey(cid))
        {
            _playerCharacterData.CurrentSelectedCharacterID = cid;
            Save();
        }
    }

    public Dictionary<string, VELTEREL_DR_Objective> GetGameObjectives()
    {
        return gameObjectives;
    }

    public void SaveObjectives(Dictionary<string, VELTEREL_DR_Objective> objsDict)
    {
        gameObjectives = objsDict;
    }

    public PickupWordsData GetPickupWordsData()
    {
        return _pickupWordsData;
    }

    public void SetPickUpWordsData(PickupWordsData pwd)
    {
        _pickupWordsData = pwd;
        Save();
    }

    public GameUpgradesData GetGameUpgradesData()
    {
        return _gameUpgradesData;
    }

    public void SetGameUpgradesData(GameUpgradesData gud)
    {
        _gameUpgradesData = gud;
        Save();
    }

    public delegate void GameDataManagerEvent();

    /// <summary>
    /// Static events let listeners subscribe without the instance; this one is raised only by
    /// OverWriteSaveData, while gameSaved is raised by every Save.
    /// </summary>
    public static event GameDataManagerEvent gameSaveUpdated;
    public static event Action gameSaved;

    #region Helper Methods

    /// <summary>
    /// A request made while a save is pending or running is dropped, so the delay counts from the
    /// first request, not the latest one.
    /// </summary>
    void AutoSaveIn(int seconds)
    {
        if (isBusyWaitingForAutoSave || isBusySaving) return;
        isBusyWaitingForAutoSave = true;
        autoSaveCoroutine = StartCoroutine(AutoSave(seconds));
    }

    IEnumerator AutoSave(int afterSeconds)
    {
        // After the wait, Save writes and clears the waiting flag; the two lines after it reset
        // the handle.
        yield return new WaitForSeconds(afterSeconds);
        Save();
        isBusyWaitingForAutoSave = false;
        autoSaveCoroutine = null;
    }

    void ResetData()
    {
    }

    #endregion

    #region Internal Variables

    private int highscore;

    private Dictionary<string, GameStat> gameStats;

    /// <summary>
    /// Created inline so SetRewardID works before any load; loading replaces it only with a
    /// non-empty saved list.
    /// </summary>
    List<string> _rewardNotificationIDList = new List<string>();

    List<CurrencyData> currencyDataList;
    List<VirtualItemsData> virtualItemsDataList;
    PlayerCharacterData _playerCharacterData;
    PickupWordsData _pickupWordsData;
    GameUpgradesData _gameUpgradesData;

    /// <summary>
    /// Together these two flags keep at most one delayed save pending at a time.
    /// </summary>
    bool isBusyWaitingForAutoSave = false;
    bool isBusySaving = false;

    /// <summary>
    /// Kept so Save can stop a pending delayed save when it runs first.
    /// </summary>
    Coroutine autoSaveCoroutine = null;

    #region New System

    Dictionary<string, VELTEREL_DR_Objective> gameObjectives;

    #endregion

    #endregion
}

[System.Serializable]
public class CareerLevelData
{
    public string level_id;
    public bool isComplete;
    public bool isBonusComplete;
}

[System.Serializable]
public class CurrencyData
{
    public string virtualCurrencyID;
    public int balance;

    /// <summary>
    /// Json.NET uses this public parameterless constructor when deserializing, then fills the
    /// fields from the file.
    /// </summary>
    public CurrencyData()
    {
        virtualCurrencyID = string.Empty;
        balance = 0;
    }

    public CurrencyData(string id, int balance)
    {
        this.virtualCurrencyID = id;
        this.balance = balance;
    }
}

[System.Serializable]
public class VirtualItemsData
{
    public string virtualItemID;
    public int balance;

    public VirtualItemsData()
    {
        this.virtualItemID = string.Empty;
        this.balance = 0;
    }

    public VirtualItemsData(string itemID, int balance)
    {
        this.virtualItemID = itemID;
        this.balance = balance;
    }
}

[System.Serializable]
public class PlayerCharacterData
{
    public string CurrentSelectedCharacterID;
    public Dictionary<string, bool> CharacterUnlockDataDict;
}

[System.Serializable]
public class PickupWordsData
{
    /// <summary>
    /// The word index starts at 0, and both last-indices start at -1, a value no list index can
    /// equal.
    /// </summary>
    public int currentWordIndex = 0;
    public int lastPickedLetterIndex = -1;
    public int lastCompletedWordIndex = -1;
}

[System.Serializable]
public class GameUpgradesData
{
    public int BoostLevel;
    public int GemsPerHourLevel;
    public DateTime LastOfflineStamp;

    public GameUpgradesData()
    {
        // Starts from the default DateTime, year 1, passed through ToUniversalTime, so any real
        // timestamp compares later.
        LastOfflineStamp = new DateTime().ToUniversalTime();
    }
}

//Contains all data to be serialised.
[System.Serializable]
public class SaveData
{
    /// <summary>
    /// Field names are the keys written to the file; renaming one means existing saves no longer
    /// fill it, and it stays at its default after loading.
    /// </summary>
    public int Highscore;
    public Dictionary<string, GameStat> GameStats;

    public List<CurrencyData> currencyDataList;
    public List<VirtualItemsData> virtualItemsData;
    //Reward notification IDS.
    public List<string> RewardNotificationIDList;

    public PlayerCharacterData playerCharacterData;

    #region New System

    public Dictionary<string, VELTEREL_DR_Objective> GameObjectives;

    #endregion

    public PickupWordsData pickupWordsData;
    public GameUpgradesData gameUpgradesData;
}
