/*
 * Keeps a running session score and a combo counter, adding a combo bonus on perfect fits, and
 * notifies listeners and plays a sound after every increase. At session end it compares against
 * the stored highscore, saves the score, logs play-count and highscore stats, posts the stored
 * best to the leaderboard, then zeroes both counters for the next session. Init calls back before
 * unregistering from the splash screen.
 */
using System;
using UnityEngine;

public class ScoringSystem : VELTEREL_WB_Singleton<ScoringSystem> , IInitCallBack
{
	public static event Action onScoreUpdated;

	public static event Action<int> onPerfectFit;

	/// <summary>
	/// Both counters return to zero in EndSession; combo also resets on any non-perfect increase.
	/// </summary>
	private int sessionScore=0;
	private int combo=0;

	public int SessionScore
	{
		get { return sessionScore; }
	}

	public bool isBest;

	public void Init(Action callBack)
	{
		callBack ();

		UISplashScreen.UnRegisterSingleton (this.gameObject);
	}

	/// <summary>
	/// Example: combo 2, amt 1, perfect, maxCombo 5 gives combo 3 and the score rises by 4; a
	/// non-perfect call adds only amt.
	/// </summary>
	public void IncreaseScore(int amt, bool isPerfect=false)
	{
		if (isPerfect) {
			combo++;

			if (combo > EnvironmentGenerator.maxCombo)
				combo = EnvironmentGenerator.maxCombo;
			
			sessionScore += amt + combo;

			if (onPerfectFit != null) {
				onPerfectFit (combo);
			}

		} else {
			combo = 0;
			sessionScore += amt;
		}

		if (onScoreUpdated != null) {
			onScoreUpdated ();
		}

		PlaySFX ();

	}

	void PlaySFX()
	{
		// A non-zero combo plays a clip named from the counter, such as "combo3", so a clip is
		// expected for every value up to maxCombo.
		if (combo == 0) {
			VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip ("BlockStop1", 0.65f, 1.0f, false, false, LeanTweenType.linear, 0.0f);
		} else {
			VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip ("combo"+combo, 0.65f, 1.0f, false, false, LeanTweenType.linear, 0.0f);
		}
	}

	float GetSFXPitch()
	{
		float pitch = 0.35f + (sessionScore * 0.03f);
		if (pitch > 1.0f) {
			pitch = 1.0f;
		}

		return pitch;
	}

	public void EndSession()
	{
		float hs = VELTEREL_WB_Singleton<GameDataManager>.Instance.GetHighscore ();
		// isBest is decided before SetHighscore, so the comparison uses the previous best.
		if (sessionScore > hs) {
			isBest = true;
		} else {
			isBest = false;
		}

		VELTEREL_WB_Singleton<GameDataManager>.Instance.SetHighscore (sessionScore);

		VELTEREL_WB_Singleton<GameStatistics>.Instance.LogIncreasingStat ("STAT_PLAY_COUNT", 1);
		VELTEREL_WB_Singleton<GameStatistics>.Instance.LogMaxStat ("STAT_HIGHSCORE", VELTEREL_WB_Singleton<GameDataManager>.Instance.GetHighscore ());

		VELTEREL_WB_Singleton<SocialPlatformManager>.Instance.PostHighscore (VELTEREL_WB_Singleton<GameDataManager>.Instance.GetHighscore ());

		sessionScore = 0;
		combo = 0;
	}
}
