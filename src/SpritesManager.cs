/*
 * Finds sprites by exact name in the allSprites list and falls back to the sprite named
 * "EmptyIcon". Init only unregisters from the splash screen and calls back.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class SpritesManager : VELTEREL_WB_Singleton<SpritesManager>, IInitCallBack {

	public string SpriteSheetsPath = "SpriteSheets/LoadableSprites";


	public List<Sprite> allSprites= new List<Sprite>();

	public void Init(Action callBack)
	{
		InitComplete ();
		callBack ();
	}

	void InitComplete()
	{
		UISplashScreen.UnRegisterSingleton (this.gameObject);
	}
		
	public Sprite GetUIIconFor(string name)
	{
		// The first match wins on duplicate names; null comes back if neither the name nor
		// "EmptyIcon" is present.
		Sprite spr = allSprites.FirstOrDefault (p => p.name.Equals (name));
		if (spr != null) {
			return spr;

		} 
		return GetEmptySprite ();
	}

	public Sprite GetEmptySprite()
	{
		return allSprites.FirstOrDefault (p => p.name.Equals ("EmptyIcon"));
	}
}
