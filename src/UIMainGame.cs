/*
 * Drives the in-game HUD: the live score, a boost button shown for three seconds, boost status
 * messages, and a combo label with a screen flash on each perfect fit. Screen taps raise
 * onStopBlock while the game is not paused. At game end the HUD is hidden for one frame while all
 * cameras render into a new texture, which is stored on GameManager for the game-over share.
 * During the tutorial the HUD stays hidden until the tutorial reports that it has ended.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIMainGame : MonoBehaviour,IResetToDefaults {
	public CanvasGroup CG;
	public Text ScoreText;
	public GameObject ComboTextPos;
	public Text BoostCostText;
	public Text BoostStatusText;
	public GameObject BoostObj;

	public CanvasGroup ScreenshotCG;
	public Text ScreenshotBestScoreText;

	public CanvasGroup FXPanelCG;
	public Image FXPanel;

	List<string> boostStatusTexts = new List<string> { "WOOOOO!", "AW YEAH!", "SPEEEED!", "POWERRR!" };
	List<string> comboTexts = new List<string> { "NICE!", "SWEET!", "AWESOME!", "WOW!", "PERFECTION!" };
	string notEnufGems = "NOT ENOUGH GEMS!";

	const int comboIncreaseFont = 2;

	public static event System.Action onStopBlock;

	void OnEnable()
	{
		ScoringSystem.onScoreUpdated += ScoringSystem_OnScoreUpdated;
		ScoringSystem.onPerfectFit += ScoringSystem_onPerfectFit;
		EnvironmentGenerator.onBoostEnding += EnvironmentGenerator_onBoostEnding;
		UITutorial.onTutorialStatus += 	UITutorial_onTutorialStatus;
		GameManager.onGameEnd += GameManager_onGameEnd;
	}

	void OnDisable()
	{
		ScoringSystem.onScoreUpdated -= ScoringSystem_OnScoreUpdated;
		ScoringSystem.onPerfectFit -= ScoringSystem_onPerfectFit;
		EnvironmentGenerator.onBoostEnding -= EnvironmentGenerator_onBoostEnding;
		UITutorial.onTutorialStatus -= 	UITutorial_onTutorialStatus;
		GameManager.onGameEnd -= GameManager_onGameEnd;
	}

	void GameManager_onGameEnd ()
	{
		StartCoroutine (SaveScreenshotRenderTex ());
	}

	void UITutorial_onTutorialStatus (bool status)
	{
		if(status == false)
		{
			CG.interactable = true;
			CG.alpha = 1;
		}
	}

	void EnvironmentGenerator_onBoostEnding ()
	{
		HideBoostStatus ();
	}

	void ScoringSystem_onPerfectFit (int extraScore)
	{
		GameObject comboTextObj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool (Tags.GameTags.UI,"UI_ComboText");
		comboTextObj.transform.SetParent (ComboTextPos.transform);
		comboTextObj.transform.localScale = Vector3.one;
		comboTextObj.transform.localPosition = Vector3.zero;
		comboTextObj.transform.localEulerAngles = Vector3.zero;
		// The combo word depends on the extra score: 1 gives NICE!, 3 gives AWESOME!, and 5 or
		// more stays on PERFECTION!.
		string comboText = comboTexts [extraScore >= comboTexts.Count ? comboTexts.Count - 1 : extraScore - 1];
		comboText += " +" + extraScore;
		// The font grows by 2 points per extra point, so an extra score of 3 gives size 54.
		comboTextObj.GetComponent<UIDynamicText> ().Initialize (comboText, 50 + ((extraScore-1) * comboIncreaseFont));

		// The flash peaks at 0.3 + 0.1 × extra score, which is 0.6 for 3. It rises over 0.15 s,
		// fades over 0.15 s, and then the panel is disabled.
		float value = 0.3f + (0.1f * extraScore);
		FXPanel.enabled = true;
		LeanTween.value (gameObject, 0, value, 0.15f).setOnUpdate((float val) => 
			{
				FXPanelCG.alpha = val;
			}).setOnComplete(()=>{

				LeanTween.value (gameObject,FXPanelCG.alpha,0,0.15f).setOnUpdate((float val) => 
					{
						FXPanelCG.alpha = val;
					}).setOnComplete(()=>{
							
						FXPanel.enabled = false;

					});

			}).setEase(LeanTweenType.easeOutCubic);
	}

	void ScoringSystem_OnScoreUpdated ()
	{
		ScoreText.text = VELTEREL_WB_Singleton<ScoringSystem>.Instance.SessionScore.ToString ();
	}

	public void Initialize()
	{
		// In the tutorial the HUD starts invisible and cannot be tapped;
		// UITutorial_onTutorialStatus restores it when the status turns false.
		if(VELTEREL_WB_Singleton<GameManager>.Instance.isTutorialLevel)
		{
			CG.interactable = false;
			CG.alpha = 0;
		}
		else
		{
			CG.alpha = 1;
			CG.interactable = true;
		}

		ScreenshotCG.alpha = 0;

		ScoreText.text = "0";

		BoostObj.SetActive (true);
		// The boost cost, the same threshold that BoostClick checks.
		BoostCostText.text = GameManager.BoostCost.ToString();
		BoostStatusText.text = string.Empty;

		FXPanel.enabled = false;
		FXPanelCG.alpha = 0;

		//show boost for 3 seconds
		LeanTween.value (0, 1, 3).setOnComplete (() => 
			{
				HideBoost();
			});
	}

	void HideBoost()
	{
		BoostObj.SetActive (false);
	}

	public void BoostClick()
	{
		// GameManager is told of every tap, whether or not the boost can be afforded.
		VELTEREL_WB_Singleton<GameManager>.Instance.BoostClicked();

		if(VELTEREL_WB_Singleton<GameManager>.Instance.GetGemsBalance() >= GameManager.BoostCost)
		{
			VELTEREL_WB_Singleton<GameManager>.Instance.EnableBoost ();
			SetBoostStatusText (boostStatusTexts [Random.Range (0, boostStatusTexts.Count)]);
		}
		else
		{
			BoostStatusText.text = notEnufGems;

			// The shortage message starts fading after one second.
			LeanTween.value (0, 1, 1.0f).setOnComplete(()=>{
				HideBoostStatus();
			});
		}
		// The button hides after either outcome, so a boost can be tried only once per Initialize.
		HideBoost ();
	}

	void SetBoostStatusText(string msg)
	{
		BoostStatusText.text = msg;
		// Fades the status text in over 0.25 s; HideBoostStatus fades it out over 0.75 s when the
		// boost ends.
		LeanTween.value (0, 1, 0.25f).setOnUpdate ((float alpha) => 
		{
			var col = BoostStatusText.color;
			col.a = alpha;
			BoostStatusText.color = col;
		});
	}

	void HideBoostStatus()
	{
		LeanTween.value (1, 0, 0.75f).setOnUpdate((float alpha) => 
			{
				var col = BoostStatusText.color;
				col.a = alpha;
				BoostStatusText.color = col;
			});
	}
		
	public void OnTapScreen()
	{
		if(Time.timeScale != 0)
		{
			if(onStopBlock != null)
				onStopBlock();
		}
	}

	IEnumerator SaveScreenshotRenderTex()
	{
		ScreenshotBestScoreText.text = VELTEREL_WB_Singleton<GameDataManager>.Instance.GetHighscore().ToString();

		// The HUD is hidden and the frame is allowed to finish, so the capture shows the game
		// without the HUD.
		CG.alpha = 0;
		yield return new WaitForEndOfFrame ();
		//create a render texture of the screen size
		RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 24,RenderTextureFormat.Default);
		foreach (Camera cam in Camera.allCameras) 
		{
			cam.targetTexture = rt;
			cam.Render();
			cam.targetTexture = null;
		}

		// UIGameOver later draws the UI camera onto this texture when sharing. The previous game's
		// texture is released first.
		if (VELTEREL_WB_Singleton<GameManager>.Instance.screenshotRT != null)
			VELTEREL_WB_Singleton<GameManager>.Instance.screenshotRT.Release ();
		VELTEREL_WB_Singleton<GameManager>.Instance.screenshotRT = rt;

		CG.alpha = 1;

		yield return null;
	}

	public void ResetToDefaults ()
	{
		// Restores full opacity after the status text has faded.
		BoostStatusText.color = new Color (1, 1, 1, 1);
		BoostStatusText.text = string.Empty;
	}
}
