/*
 * Loads character IDs and gem costs from an XML text asset into a list, a dictionary keyed by ID
 * and a list of names, then answers lookups and unlock and purchase checks from them. Unlock state
 * comes from GameDataManager's player data, except for the first character in the file, which
 * always counts as unlocked. Init must run before any query, since every method reads the
 * collections it fills.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

public class CharacterDataManager : VELTEREL_WB_Singleton<CharacterDataManager>, IInitCallBack 
{
    public TextAsset CharactersXML;

    private Dictionary<string, CharacterData> charactersDataDict = new Dictionary<string, CharacterData>();
    private List<string> characterNames = new List<string>();

    private List<CharacterData> characterList = new List<CharacterData>();

    public void Init(System.Action callBack)
    {
        LoadCharactersData();

        callBack();
        UISplashScreen.UnRegisterSingleton(this.gameObject);
    }

    private void LoadCharactersData()
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(CharactersXML.text);
        // Reads the children of the document's second top-level node, so the XML needs a node,
        // such as a declaration, ahead of the root element.
        XmlNodeList charactersDataContainer = xmlDoc.ChildNodes[1].ChildNodes;

        for (int i = 0; i < charactersDataContainer.Count; i++)
        {
            var characterData = new CharacterData();
            characterData.ID = charactersDataContainer[i].Attributes["id"].Value;

            XmlNodeList data = charactersDataContainer[i].ChildNodes;
            for (int j = 0; j < data.Count; j++)
            {
                // Only Cost is read: other child elements are ignored, a missing Cost leaves 0,
                // and a non-numeric one makes int.Parse throw.
                switch (data[j].Name)
                {
                    case "Cost":
                        characterData.Cost = int.Parse(data[j].InnerXml);
                        break;
                }
            }
            characterList.Add(characterData);

            // A duplicate id makes Add throw after the entry has already been appended to
            // characterList.
            charactersDataDict.Add(characterData.ID, characterData);
            characterNames.Add(characterData.ID);
        }
    }
    public CharacterData GetCharacterData(string cid)
    {
        if(charactersDataDict.ContainsKey(cid))
        {
            return charactersDataDict[cid];
        }
        return null;
    }
    public List<CharacterData> GetAllCharactersData()
    {
        // Returns a new list, so the caller can change it without touching the dictionary.
        return new List<CharacterData>(charactersDataDict.Values);
    }
    public List<string> GetAllCharacterNames()
    {
        // Returns the list held here, so changes the caller makes to it show up in later calls.
        return characterNames;
    }
    public bool IsCharacterUnlocked(string cid)
    {
        // The first character in the file always counts as unlocked; any other ID counts only with
        // a true entry in the player's unlock data.
        if(cid.Equals(characterList[0].ID))
        {
            return true;
        }

        PlayerCharacterData pData = GameDataManager.Instance.GetPlayerCharacterData();
        if(pData.CharacterUnlockDataDict.ContainsKey(cid))
        {
            return pData.CharacterUnlockDataDict[cid];
        }
        return false;
    }

    /// <summary>
    /// Looks for a locked character that costs more than the selected one and that the gem balance
    /// covers. With the selected character at 100, 250 gems and a locked character at 200, the
    /// result is true.
    /// </summary>
    public bool IsBetterCharacterAvailableToBuy()
    {
        bool isBetterCharacterAvailable = false;
        int gemsBalance = RalraTo.VirtualStorage.GetItemBalance("Gems");

        // Throws if the selected character's ID was not loaded from the XML.
        int playerSelectedCharCost = charactersDataDict[GameDataManager.Instance.GetCurrentSelectedCharacter()].Cost;

        for (int i = 0; i < characterList.Count; i++)
        {
            if(characterList[i].Cost > playerSelectedCharCost && gemsBalance >= characterList[i].Cost && !IsCharacterUnlocked(characterList[i].ID))
            {
                isBetterCharacterAvailable = true;
                break;
            }
        }

        return isBetterCharacterAvailable;
    }

    /// <summary>
    /// Any locked character the balance covers counts here, with no cost comparison, and the
    /// balance is read from GameManager instead of the virtual storage.
    /// </summary>
    public bool IsACharacterAvailableToUnlock()
    {
        bool isACharacterAvailableToBuy = false;

        for (int i = 0; i < characterList.Count; i++)
        {
            if (!IsCharacterUnlocked(characterList[i].ID) && GameManager.Instance.GetGemsBalance() >= characterList[i].Cost)
            {
                isACharacterAvailableToBuy = true;
                break;
            }
        }

        return isACharacterAvailableToBuy;
    }
}

public class CharacterData
{
    public string ID;
    public int Cost;

    public CharacterData()
    {

    }

    public CharacterData(string id, int cost)
    {
        ID = id;
        Cost = cost;
    }
}
