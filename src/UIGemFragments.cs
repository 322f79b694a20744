/*
 * Plays a gem-collect burst. Every gem image starts at the centre, spreads to a random point, then
 * flies to the target object's position on this canvas and plays a pickup sound when it arrives.
 * The callback runs on its own timer, separate from the gems, and the object hides itself once
 * every gem has arrived.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIGemFragments : MonoBehaviour {
	[SerializeField]
	private Image[] gems;

	private Canvas parentCanvas;

	private int gemTweensCompleted = 0;

	private float spreadTime = 0.5f;
	private float moveTime = 1;


	public void Awake () {
		parentCanvas = VELTEREL_Utilities.GetParentCanvas (gameObject);
	}

	public void Initialize(GameObject target,Action callback)
	{
		gemTweensCompleted = 0;
		// The target's screen position is converted to a point local to this rect so the gems can
		// tween to it.
		var posInScreenToTweenTo = VELTEREL_Utilities.GetScreenPosForObject (target,parentCanvas);
		Vector2 posInLocalSpaceToTweenTo;
		RectTransformUtility.ScreenPointToLocalPointInRectangle (transform as RectTransform, posInScreenToTweenTo, parentCanvas.worldCamera, out posInLocalSpaceToTweenTo);
			
		VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip ("GemExplode", 1, 0.95f);
		VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip ("GemExplode", 1, 1f);
		VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip ("GemExplode", 1, 1.1f);

		for (int i = 0; i < gems.Length; i++) 
		{
			var rt = gems [i].rectTransform;
			var img = gems [i];
			rt.anchoredPosition = Vector2.zero;
			img.enabled = true;

			rt.localScale = UnityEngine.Random.Range (0.8f, 1.2f) * new Vector3(1,1,1);
			// The integer overload of Range gives whole degrees from -45 to 44.
			rt.localEulerAngles = new Vector3 (0,0,UnityEngine.Random.Range(-45,45));
			Vector2 gemLocalCenter = rt.anchoredPosition;

			Vector2 gemSpreadPosInLocalSpace = UnityEngine.Random.insideUnitCircle * 200 + gemLocalCenter;
			LeanTween.move (rt, gemSpreadPosInLocalSpace, spreadTime).setEase (LeanTweenType.easeOutCubic).setOnComplete(
				() => {
					// Flight time varies from 0.75 to 1.25 s, so the gems arrive staggered.
					LeanTween.move(rt,posInLocalSpaceToTweenTo, moveTime + UnityEngine.Random.Range(-0.25f,0.25f)).setEase(LeanTweenType.easeInQuad).setOnComplete(
						() => {

							VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip ("GemPickup");
							GemTweenComplete ();
							img.enabled = false;

						}).setIgnoreTimeScale(true);
				}).setIgnoreTimeScale(true);
		}

		// The callback fires after 0.5 + 1 + 0.5 = 2 s, which is later than the last gem can land
		// at 1.75 s.
		LeanTween.value (gameObject, 0, 1, spreadTime+moveTime+0.5f).setOnComplete (callback).setIgnoreTimeScale(true);
	}

	void GemTweenComplete()
	{
		gemTweensCompleted++;

		if(gemTweensCompleted == gems.Length)
		{
			gameObject.SetActive(false);
		}
	}

	[ContextMenu("LoadGems")]
	public void LoadGems()
	{
		gems = GetComponentsInChildren<Image> ();
	}
}
