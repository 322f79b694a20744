/*
 * Offers a rewarded video with a six second countdown. The callback gets true only when the ad
 * reports success, and false on a failed ad, on Skip or when the countdown ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIWatchRewardedVideo : MonoBehaviour {

    public Image FillerImage;

    public Text RewardText;

    Action<bool> onCompleteCallback;

    float timerTime = 6f;

    bool isClosed = false;

    public void Initialize(int rewardAmt, Action<bool> onCallback) {
        isClosed = false;
        RewardText.text = "+" + rewardAmt;
        FillerImage.fillAmount = 1f;
        onCompleteCallback = onCallback;

        // The fill falls from 1 to 0 over timerTime, so the bar shows the time left.
        LeanTween.value(gameObject, 1f, 0f, timerTime).setOnUpdate(val => {
            FillerImage.fillAmount = val;
        }).setOnComplete(()=> {
            onCompleteCallback(false);
        });
    }

    public void WatchAd() {
        if (!isClosed) {

            // Set first, as in Skip, so the ad's answer is the only one reported.
            isClosed = true;
            // Stops the countdown so that its completion can't also report false.
            LeanTween.cancel(gameObject);
            VELTEREL_WB_Singleton<VELTEREL_AdManager>.Instance.ShowRewardedVideo((isSuccess) => {
                if (isSuccess) {
                    onCompleteCallback(true);
                } else {
                    onCompleteCallback(false);
                }
            });
        }
    }

    public void Skip() {
        if (!isClosed) {
            isClosed = true; 
            // The countdown stops here too, and isClosed blocks a second Skip or WatchAd.
            LeanTween.cancel(gameObject);
            onCompleteCallback(false);
        }
    }
}
