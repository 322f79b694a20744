/*
 * Activates Play Games as the Social platform during init, then unregisters from the splash screen
 * and calls back. Showing the leaderboard or achievements first authenticates the local user. Only
 * on success does it refresh achievements, re-post the stored highscore and open the platform UI;
 * on failure nothing is shown. PostHighscore chooses the leaderboard id from the running platform.
 */
using System;
using UnityEngine;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

public class SocialPlatformManager : VELTEREL_WB_Singleton<SocialPlatformManager> , IInitCallBack
{
	private const string hs_lb_id_ios = "velterel_mp_lb_highscore";
	private const string hs_lb_id_android = "YOUR_LEADERBOARD_ID";

	public void Init(Action callBack)
	{
		Initialize ();

		UISplashScreen.UnRegisterSingleton (this.gameObject);
		callBack ();
	}

	private void Initialize()
	{
		PlayGamesPlatform.Activate ();
	}

	void ProcessAuthentication(bool success)
	{
		if (success) {
			Debug.Log ("Authenticated");
		} else {
			Debug.Log ("Failed to authenticate");
		}
	}


	void ProcessLoadedAchievements(IAchievement[] achievements)
	{
		if (achievements.Length == 0) {
			Debug.Log ("No achs found");
		}
	}


	public void ShowLeaderboard()
	{
		// The stored best is posted before the UI opens, so the board can include the latest
		// highscore.
		Social.localUser.Authenticate ((bool isSuccess) => {
			if(isSuccess)
			{
				VELTEREL_WB_Singleton<VELTEREL_AchievementsManager>.Instance .RefreshAchievements();
				PostHighscore(VELTEREL_WB_Singleton<GameDataManager>.Instance.GetHighscore());
				Social.ShowLeaderboardUI ();
			}
		});
	}

	public void ShowAchievements()
	{
		Social.localUser.Authenticate ((bool isSuccess) => {
			if(isSuccess)
			{
				VELTEREL_WB_Singleton<VELTEREL_AchievementsManager>.Instance .RefreshAchievements();
				PostHighscore(VELTEREL_WB_Singleton<GameDataManager>.Instance.GetHighscore());
				Social.ShowAchievementsUI();
			}
		});
	}

	public void PostHighscore(int score)
	{
		// Each platform posts to its own leaderboard id; the result is ignored.
		Social.ReportScore (score, Application.platform == RuntimePlatform.IPhonePlayer ? hs_lb_id_ios : hs_lb_id_android, (bool isSuccess) => {
		});
	}

}
