/*
 * Hands control back to the splash-screen init sequence and maps a generated-block count to a
 * difficulty from 1 to 10 using a growing, oscillating curve; for example, 0 blocks gives
 * 5/5.5·cos²(0)≈0.91, rounded up to 1.
 */
using UnityEngine;
using System;

public class GameDifficultyManager : VELTEREL_WB_Singleton<GameDifficultyManager>, IInitCallBack
{
	public static int currentDifficultyParam = 1;

	public void Init(Action callBack)
	{
		InitComplete();
		callBack.Invoke();
	}

	void InitComplete()
	{
		//Unregister the splash screen
		UISplashScreen.UnRegisterSingleton(this.gameObject);
	}

	public int GetDifficultyParam(int genBlockCount)
	{
		float t = genBlockCount;

		float c = (t + 5) / 5.5f * Mathf.Pow(Mathf.Cos(t / 1.19f), 2);
		c = Mathf.Abs(c);

		int dif = Mathf.CeilToInt(c);
		dif = Mathf.Clamp(dif, 1, 10);

		return dif;
	}

}
