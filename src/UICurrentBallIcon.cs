/*
 * Shows the selected ball's icon, refreshed on enable and whenever a ball is selected. When
 * CharacterDataManager reports that a better character can be bought, the icon instead cycles
 * through every character's icon every 0.2 s. Any running cycle is stopped before each refresh, so
 * at most one runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UICurrentBallIcon : MonoBehaviour {
	public Image BallIcon;

	private Coroutine ballcyclecr;

	void OnEnable()
	{
		UIBallSelector.onBallSelected += UIBallSelector_onBallSelected;

		UpdateIcon ();
	}

	void OnDisable()
	{
		UIBallSelector.onBallSelected -= UIBallSelector_onBallSelected;

		StopAllCoroutines ();
		ballcyclecr = null;
	}

	void UIBallSelector_onBallSelected (string ballname)
	{
		UpdateIcon ();
	}

	IEnumerator CycleTrhoughBalls()
	{
		// The character list is fetched once, and the loop starts again from the first entry until
		// the coroutine is stopped.
		var balls = VELTEREL_WB_Singleton<CharacterDataManager>.Instance.GetAllCharactersData ();

		while(true)
		{
			for(int i = 0; i< balls.Count; i ++)
			{
				BallIcon.sprite = VELTEREL_WB_Singleton<SpritesManager>.Instance.GetUIIconFor (balls [i].ID);
				yield return new WaitForSeconds (0.2f);
			}
		}
	}

	void UpdateIcon()
	{
		if (ballcyclecr != null)
			StopCoroutine (ballcyclecr);
		ballcyclecr = null;

		if (VELTEREL_WB_Singleton<CharacterDataManager>.Instance.IsBetterCharacterAvailableToBuy ()) {
			ballcyclecr = StartCoroutine (CycleTrhoughBalls ());
		} 
		else 
		{
			BallIcon.sprite = VELTEREL_WB_Singleton<SpritesManager>.Instance.GetUIIconFor(VELTEREL_WB_Singleton<GameDataManager>.Instance.GetCurrentSelectedCharacter());
		}
	}
}
