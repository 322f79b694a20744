/*
 * Sets up the game-over screen. Initialize captures every camera into a new texture shown in
 * SSImg, writes the session and best scores, may show an interstitial ad, and chooses between the
 * remove-ads and rewarded-video buttons. Event handlers play record confetti and hide remove-ads
 * after a purchase. ShareScreenshot draws the UI camera onto the texture UIMainGame stored at game
 * end, copies the result into a readable texture and passes it to the native share sheet with a
 * text message.
 */
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using RalraTo;

public class UIGameOver : MonoBehaviour {
	public Canvas canvas;
	public GameObject CurrentScoreObj;
	public Text CurrScoreText;
	public Text ScoreStatus;
	public Text BestScoreText;

	public ParticleSystem NewRecordFX;
	public GameObject NewRecordStarObj;

	public GameObject WatchAdForExtraGemsObj;

	public GameObject RemoveAdsObj;

	public GameObject ShareObject;

	public RawImage SSImg;

	private bool adShown;

	string shareMsg = "I challenge you to beat my score in Make Path! ";

	string iosUrl = "https://store.example/apps/ios/make-path";
	string androidUrl = "https://store.example/apps/android/make-path";

	void OnEnable()
	{
		UnityIAPManager.onSuccessfulIAPPurchase += UnityIAPManager_onSuccessfulIAPPurchase;
		UIComponentEnterAnimator.enterAnimComplete += UIComponentEnterAnimator_enterAnimComplete;
	}

	void OnDisable()
	{
		UnityIAPManager.onSuccessfulIAPPurchase -= UnityIAPManager_onSuccessfulIAPPurchase;
		UIComponentEnterAnimator.enterAnimComplete -= UIComponentEnterAnimator_enterAnimComplete;
		// The capture shown is made anew each time the screen opens, so it is released when it closes.
		if (SSImg.texture is RenderTexture)
			((RenderTexture)SSImg.texture).Release();
	}

	void UIComponentEnterAnimator_enterAnimComplete (GameObject obj)
	{
		// Confetti and its sound play only once the current-score element has finished entering,
		// and only for a new best score.
		if(obj.Equals(CurrentScoreObj) && VELTEREL_WB_Singleton<ScoringSystem>.Instance.isBest)
		{
			NewRecordFX.Play();
			VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip ("ConfettiExplode");
		}
	}

	void UnityIAPManager_onSuccessfulIAPPurchase ()
	{
		// Every purchase triggers this check, but the button hides only when the remove-ads item
		// is owned.
		if(VirtualStorage.GetItemBalance("velterel_mp_remove_ads_1") > 0)
		{
			RemoveAdsObj.SetActive(false);
		}
	}

	void Update()
	{
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			RestartGame ();
		}
	}

	public void Initialize(int sessionScore)
	{
		// ProcessShareScreenshotButton re-enables the share object straight away and takes the
		// capture before the rest of the screen is set up.
		ShareObject.SetActive (false);
		ProcessShareScreenshotButton ();
		canvas.worldCamera = Camera.main;

		// All optional buttons and the record effects start hidden and are turned on below only
		// when their conditions hold.
		RemoveAdsObj.SetActive (false);
		WatchAdForExtraGemsObj.SetActive (false);
		NewRecordStarObj.SetActive (false);
		NewRecordFX.Stop ();

		adShown = false;

		if (VELTEREL_WB_Singleton<ScoringSystem>.Instance.isBest) 
		{
			NewRecordStarObj.SetActive (true);
			ScoreStatus.text = "NEW RECORD";
		} 
		else 
		{
			VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip ("ImpactMetal", 0.5f, 1f, false, false, LeanTweenType.linear, 0.5f);
			ScoreStatus.text = "YOU SCORED";
		}

		CurrScoreText.text = sessionScore.ToString ();
		BestScoreText.text = VELTEREL_WB_Singleton<GameDataManager>.Instance.GetHighscore().ToString();
		//Watch the normal ads if the ad showing conditions are satisfied

		if (VELTEREL_WB_Singleton<GameStatistics>.Instance.GetStatValue ("STAT_PLAY_COUNT") >3 && VELTEREL_WB_Singleton<VELTEREL_AdManager>.Instance.CanShowAd () && VELTEREL_WB_Singleton<VELTEREL_AdManager>.Instance.IsInterstitialAvailable ()) 
		{
			adShown = true; 
			VELTEREL_WB_Singleton<VELTEREL_AdManager>.Instance.ShowAd ();
		}

		// Owners of remove-ads may be offered the rewarded video. Otherwise, a game that just
		// showed an interstitial offers remove-ads, and one that did not offers the rewarded video
		// if it is available.
		if (VirtualStorage.GetItemBalance ("velterel_mp_remove_ads_1") > 0) 
		{
			RemoveAdsObj.SetActive (false);

			if (VELTEREL_WB_Singleton<VELTEREL_AdManager>.Instance.IsRewardedVideoAvailable ()) 
			{
				WatchAdForExtraGemsObj.SetActive (true);
			}
		} 
		else 
		{
			if (adShown) 
			{
				RemoveAdsObj.SetActive (true);
			} 
			else 
			{
				if (VELTEREL_WB_Singleton<VELTEREL_AdManager>.Instance.IsRewardedVideoAvailable ()) 
				{
					WatchAdForExtraGemsObj.SetActive (true);
				}
			}
		}
	}

	public void RestartGame()
	{
		// Tweens on this object are cancelled so that none keep running during the level load.
		LeanTween.cancel (gameObject);
		VELTEREL_WB_Singleton<LevelLoader>.Instance.LoadLevel(GameLevels.MainLevel);
	}

	void ProcessShareScreenshotButton()
	{
		ShareObject.SetActive (true);
		//Store the reference of screenshot take and show them on the screen when this object enters screen
		RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 24);

		// Each camera renders in turn into the same texture and is then set back to drawing to the
		// screen.
		foreach (Camera cam in Camera.allCameras) 
		{
			cam.targetTexture = rt;
			cam.Render();
			cam.targetTexture = null;
		}

		SSImg.texture = rt;
	}

	public void ShareScreenshot()
	{
		string sharemsgtext = string.Empty;

		// On platforms other than Android and iOS the message stays empty.
		if (Application.platform == RuntimePlatform.Android)
		{
			sharemsgtext = shareMsg + androidUrl;
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			sharemsgtext = shareMsg + iosUrl;
		}

		var shareView = new ShareSheet();
		shareView.Text = sharemsgtext;

		// A pooled screenshot overlay is set up with the camera tagged UI, drawn once onto the
		// texture captured at game end, and then handed back to the pool.
		GameObject screenshotObj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool (Tags.GameTags.UI, "UI_ScreenShot");
		var ss = screenshotObj.GetComponent<UIScreenshot> ();
		//find the uicamera cam

		Camera uiCam = null;

		for(int i=0;i<Camera.allCameras.Length;i++)
		{
			if(Camera.allCameras[i].CompareTag("UI"))
			{
				uiCam = Camera.allCameras[i];
				break;
			}
		}
		ss.Inititalize (uiCam);

		//render the ui camera content into the stored screenshot render texture
		var rt = VELTEREL_WB_Singleton<GameManager>.Instance.screenshotRT;
		uiCam.targetTexture = rt;
		uiCam.Render ();
		uiCam.targetTexture = null;

		VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool (screenshotObj, null);

		//create a screen sized screenshot object and attach it with the share view
		Texture2D tx = new Texture2D(Screen.width,Screen.height);
		// ReadPixels copies from the active render texture, so the stored capture is made active
		// for the copy and cleared afterwards.
		RenderTexture.active = rt;
		tx.ReadPixels(new Rect(0,0,Screen.width,Screen.height),0,0);
		tx.Apply();

		Camera.main.targetTexture = null;
		RenderTexture.active = null;

		shareView.AttachImage(tx);

		NPBinding.UI.SetPopoverPointAtLastTouchPosition();
		NPBinding.Sharing.ShowView(shareView, (eShareResult res) => {
			// The shared image is only needed until the sheet closes.
			Destroy(tx);
		});
	}
}
