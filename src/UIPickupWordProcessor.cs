/*
 * Animates progress on the current pickup word and, once the word is complete, handles collecting
 * its gem reward. Initialize resets effects and views, reads the saved word data and current word,
 * and starts ProcessWord. When the saved current and last-completed word indices match, every
 * letter lights in turn, the reward shines and a tap hint follows; CollectReward then advances the
 * word, saves, grants gems and may offer a rewarded video. Otherwise, letters picked this session
 * light up one by one and the menu closes by itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPickupWordProcessor : MonoBehaviour {
    public Canvas canvas;

    /// <summary>
    /// Saved word data, read in Initialize and changed and saved by CollectReward.
    /// </summary>
    PickupWordsData pwd;

    string currPickupWord;

    public Text WordText;
    public Image RewardFillImage;
    public Text RewardAmtText;
    public GameObject RewardReadyShineFX;
    public GameObject RewardObj;
    public UIGemFragments GemsFragmentsScript;
    public Image VCImg;
    public CanvasScaler cs;
    public GameObject GemsGainedObject;
    public Text GemsGainedText;
    public ParticleSystem StarsFX;
    public ParticleSystem BurstFX;
    public GameObject FingerTapHintObj;
    public GameObject WatchAdFor2XObj;

    public void Initialize() {
        StarsFX.Stop();
        BurstFX.Stop();

        // Camera.main is assigned again on every Initialize, so a reused menu follows the current
        // main camera.
        canvas.worldCamera = Camera.main;

        pwd = VELTEREL_WB_Singleton<GameDataManager>.Instance.GetPickupWordsData();

        WatchAdFor2XObj.SetActive(false);
        GemsGainedObject.SetActive(false);

        RewardObj.SetActive(true);
        RewardReadyShineFX.SetActive(false);
        GemsFragmentsScript.gameObject.SetActive(false);

        FingerTapHintObj.SetActive(false);

        RewardFillImage.fillAmount = 0f;

        currPickupWord = VELTEREL_WB_Singleton<GameManager>.Instance.GetCurrentPickupWord();
        // The reward shown is the word length times PickupLetterValue; a five-letter word shows
        // five times that value.
        RewardAmtText.text = (currPickupWord.Length * GameManager.PickupLetterValue).ToString();
        WordText.text = currPickupWord;

        StartCoroutine(ProcessWord());
    }


    IEnumerator ProcessWord() {
        // Equal indices select the completed-word path. CollectReward acts only in this case and
        // increments currentWordIndex, so after collecting the two no longer match.
        if(pwd.currentWordIndex == pwd.lastCompletedWordIndex) {
            yield return new WaitForSeconds(1f);

            // i runs from 1 to the word length, so the last step lights the whole word and fills
            // the bar to 1. For four letters, the fill goes 0.25, 0.5, 0.75, 1, one step every
            // 0.25 s.
            for(int i = 1; i <= currPickupWord.Length; i++) {
                WordText.text = ProcessWord(i);

                float fillPercent = (float) i / currPickupWord.Length;
                RewardFillImage.fillAmount = fillPercent;

                VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("Thud");

                yield return new WaitForSeconds(0.25f);
            }
            RewardReadyShineFX.SetActive(true);

            // A 2-second value tween used only as a timer before showing the tap hint.
            // CollectReward cancels it, and a reward collected before it starts skips it, so the
            // hint cannot appear after collecting.
            if(pwd.currentWordIndex == pwd.lastCompletedWordIndex) {
                LeanTween.value(FingerTapHintObj, 0f, 1f, 2f).setOnComplete(() => {
                    FingerTapHintObj.SetActive(true);
                });
            }
            VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("WordComplete", .5f);
        }
        else {
            var sessionPickups = VELTEREL_WB_Singleton<GameManager>.Instance.sessionPickupLetterIndices;
            if(sessionPickups.Count > 0) {
                // Starts with the letters before the first session pickup already lit, so the loop
                // below appears to light each pickup in turn from the earlier state.
                WordText.text = ProcessWord(sessionPickups[0]);

                // The fill matches the letters lit: with index 2 first picked this session, two of
                // five are lit and it fills 2/5 = 0.4.
                float firstPickedFillPercent = (float) sessionPickups[0] / currPickupWord.Length;
                RewardFillImage.fillAmount = firstPickedFillPercent;
            }
            else {
                // With no pickups this session, it shows the saved progress. A
                // lastPickedLetterIndex of -1 gives 0, which returns the plain word with nothing
                // lit.
                WordText.text = ProcessWord(pwd.lastPickedLetterIndex + 1);

                float fillPercent = (float) (pwd.lastPickedLetterIndex + 1) / currPickupWord.Length;
                RewardFillImage.fillAmount = fillPercent;
            }

            yield return new WaitForSeconds(1f);

            // Each pickup lights every letter up to and including its index. With pickups 2 and 3
            // in a five-letter word, the fill goes to 0.6 and then 0.8.
            for (int i = 0; i < sessionPickups.Count; i++) {
                WordText.text = ProcessWord(sessionPickups[i] + 1);

                float fillPercent = (float) (sessionPickups[i] + 1) / currPickupWord.Length;
                RewardFillImage.fillAmount = fillPercent;

                VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("Thud");

                yield return new WaitForSeconds(0.25f);
            }

            yield return new WaitForSeconds(1.25f);

            // This path never offers collection; the menu returns to the pool about 1.25 s after
            // the last letter.
            CloseMenu();
        }
    }

    /// <summary>
    /// Wraps the first lettersPicked characters in a lime rich-text color tag. For example, "CAT"
    /// with 1 becomes "&lt;color=lime&gt;C&lt;/color&gt;AT". The Substring calls need a value from
    /// 0 through the word length.
    /// </summary>
    string ProcessWord(int lettersPicked) {
        if(lettersPicked == 0) {
            return currPickupWord;
        }

        return "<color=lime>" + currPickupWord.Substring(0, lettersPicked) + "</color>" + currPickupWord.Substring(lettersPicked, currPickupWord.Length - (lettersPicked));
    }

    public void CollectReward() {
        if(pwd.currentWordIndex == pwd.lastCompletedWordIndex) {
            // Cancels the delayed tap hint started in ProcessWord and hides the hint if it is
            // already showing.
            LeanTween.cancel(FingerTapHintObj);
            FingerTapHintObj.SetActive(false);

            // Advancing the index and resetting lastPickedLetterIndex to -1 before saving makes
            // any later call skip this block, because the indices now differ.
            pwd.currentWordIndex++;
            pwd.lastPickedLetterIndex = -1;
            VELTEREL_WB_Singleton<GameDataManager>.Instance.SetPickUpWordsData(pwd);

            int GemsRewardAmt = currPickupWord.Length * GameManager.PickupLetterValue;

            GemsFragmentsScript.gameObject.SetActive(true);
            GemsFragmentsScript.Initialize(VCImg.gameObject, () => {
                // After the fragment effect reports completion, a 2x video is offered only if one
                // is available. A failed or skipped video, or none available, closes the menu.
                if(VELTEREL_WB_Singleton<VELTEREL_AdManager>.Instance.IsRewardedVideoAvailable()) {
                    WatchAdFor2XObj.SetActive(true);
                    WatchAdFor2XObj.GetComponent<UIWatchRewardedVideo>().Initialize(GemsRewardAmt, (isSuccess) => {
                        if(isSuccess) {
                            WatchAdFor2XObj.SetActive(false);
                            var rewardNotif = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_VirtualCurrencyReward");
                            rewardNotif.GetComponent<UIVirtualCurrencyReward>().Initialize(GemsRewardAmt, () => {
                                // A one-second value tween used only as a delay before closing.
                                LeanTween.value(gameObject, 0f, 1f, 1f).setOnComplete(() => {
                                    CloseMenu();
                                });
                            });
                        }
                        else {
                            CloseMenu();
                        }
                    });
                }
                else {
                    CloseMenu();
                }
            });

            // The base gems are granted 1.5 s after the tap by a value tween used as a timer,
            // separate from the fragment callback.
            LeanTween.value(gameObject, 0f, 1f, 1.5f).setOnComplete(() => {
                VELTEREL_WB_Singleton<GameManager>.Instance.GiveVirtualCurrency(GemsRewardAmt);
            });

            RewardObj.SetActive(false);
            GemsGainedText.text = "+" + GemsRewardAmt;
            GemsGainedObject.SetActive(true);

            BurstFX.Play();
        }
    }

    void CloseMenu() {
        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject);
    }
}
