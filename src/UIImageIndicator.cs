/*
 * Each time it is enabled, waits one second, then blinks the indicator six times, a quarter second
 * on and a quarter second off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIImageIndicator : MonoBehaviour {
	public Image indicator;

	void OnEnable()
	{
		indicator.enabled = false;
		StartCoroutine (Indicate ());
	}

	IEnumerator Indicate()
	{
		yield return new WaitForSeconds (1);

		for (int i = 0; i < 6; i++) 
		{
			yield return new WaitForSeconds (0.25f);
			indicator.enabled = true;
			yield return new WaitForSeconds (0.25f);
			indicator.enabled = false;
		}

		yield return null;
	}
}
