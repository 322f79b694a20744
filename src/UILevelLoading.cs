using System;
using UnityEngine;

public class UILevelLoading : MonoBehaviour {

	public CanvasGroup cg;

	public void ShowLoading(Action callBack)
	{
		// The fade always starts from fully clear; a hide still in progress is cancelled so it
		// cannot close the screen during loading.
		LeanTween.cancel (gameObject);
		cg.alpha = 0;
		gameObject.SetActive (true);

		LeanTween.value (gameObject, (float val) => {
			cg.alpha = val;
		}, cg.alpha, 1, 0.2f).setOnComplete (() => {
			// The callback waits for the 0.2 s fade-in, so the screen is covered when it runs.
			callBack ();
		});
	}

	public void HideLoading()
	{
		// Cancels a running fade-in so that it cannot finish after the fade-out has begun.
		LeanTween.cancel (gameObject);
		LeanTween.value (gameObject, (float val) => {
			cg.alpha = val;
		}, cg.alpha, 0, 0.6f).setOnComplete (() => {
			gameObject.SetActive (false);
		});
	}
}
