using UnityEngine;

/// <summary>
/// TagValues and GameTags must stay in the same order; GameTags values index TagValues directly.
/// </summary>
public class Tags 
{
    //Tags defined in Unity should be replicated here
	public static string[] TagValues =  
	{ 
        "Player", 
        "UI", 
        "PersistentObject", 
        "EnvBlock", 
        "FX", 
        "Pickup", 
        "Misc", 
        "Alphabet" 
    };
	
    //Tags value enum in same order as in Unity
	public enum GameTags
	{
        /// <summary>
        /// Numeric values are array indices into TagValues; reordering either side breaks tag
        /// lookups.
        /// </summary>
        Player = 0,
        UI = 1,
        PersistenObject = 2,
        EnvBlock = 3,
        FX = 4,
        Pickup = 5,
        Misc = 6,
        Alphabet = 7,
	}

    public static string GetTagFor(GameTags tag)
    {
        return TagValues[(int)tag];
    }
}
