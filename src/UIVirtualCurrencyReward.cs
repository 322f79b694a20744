/*
 * Plays a gem reward: Initialize stores the amount and callback, resets the parts and shows the
 * big gem. When the enter animator reports that the big gem's entry has finished, the big gem is
 * swapped for the amount text and fragments, and the fragments fly to TargetTweenObj. The currency
 * is granted 1.5 seconds later, and the object goes back to the pool once the fragments finish.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIVirtualCurrencyReward : MonoBehaviour {

    public Canvas canvas;

    public GameObject GemsGainedObj;

    public Text GemsGainedText;

    public GameObject GemFragmentsObj;

    public UIGemFragments gemFragmentsScript;

    public GameObject BigGem;

    public GameObject TargetTweenObj;

    public ParticleSystem BurstFX;

    int amt;

    Action onCompleteCallback;

    void OnEnable() {
        UIComponentEnterAnimator.enterAnimComplete += UIComponentEnterAnimator_enterAnimComplete;
    }

    private void OnDisable() {
        UIComponentEnterAnimator.enterAnimComplete -= UIComponentEnterAnimator_enterAnimComplete;
    }

    private void UIComponentEnterAnimator_enterAnimComplete(GameObject obj) {
        // The event is static and fires for any animated object, so only the big gem continues
        // here.
        if(obj.Equals(BigGem)) {

            BigGem.SetActive(false);
            GemsGainedObj.SetActive(true);
            GemFragmentsObj.SetActive(true);
            BurstFX.Play(true);

            gemFragmentsScript.Initialize(TargetTweenObj, ()=> {
                // The stored callback runs when the pool returns the object.
                VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject, onCompleteCallback);
            });

            // A 0-to-1 tween serves only as a 1.5 second timer, and it runs even when time is
            // scaled to zero.
            LeanTween.value(gameObject, 0f, 1f, 1.5f).setOnComplete(() => {
                VELTEREL_WB_Singleton<GameManager>.Instance.GiveVirtualCurrency(amt);
            }).setIgnoreTimeScale(true);

        }
    }

    public void Initialize(int rewardAmt, Action onComplete = null) {

        canvas.worldCamera = Camera.main;
        BurstFX.Stop(true);
        amt = rewardAmt;

        GemFragmentsObj.SetActive(false);
        BigGem.SetActive(false);
        GemsGainedObj.SetActive(false);

        onCompleteCallback = onComplete;

        VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("Whoosh", 1f, 1f, false, false, LeanTweenType.linear, 0f);

        GemsGainedText.text = "+" + rewardAmt;
        BigGem.SetActive(true);
    }
}
