/*
 * Shows a resume button, and on press runs a 3-2-1 countdown that ends by ramping Time.timeScale
 * from 0 to 1. When the ramp finishes, it clears GameManager.isResuming and returns itself to the
 * pool. Initialize must run before each reuse to restore the button and the starting "3".
 */
using UnityEngine;
using UnityEngine.UI;

public class UIResumeGame : MonoBehaviour {
    public GameObject CountDownObj;
    public Text CountdownText;
    public GameObject ResumeButtonObj;

    public void Initialize() {
        ResumeButtonObj.SetActive(true);
        CountDownObj.SetActive(false);

        CountdownText.text = "3";
    }

    public void ResumeGame() {
        ResumeButtonObj.SetActive(false);
        CountDownObj.SetActive(true);

        AutoReturnToPoolAfterCountdown();
    }

    void AutoReturnToPoolAfterCountdown() {
       // Each step is a one-second value tween used only as a timer. Chaining them through
       // callbacks shows 3, 2 and 1 a second apart, then clears the text.
       LeanTween.value(gameObject, 1f, 0f, 1f).setOnComplete(() => {
            CountdownText.text = "2";
            LeanTween.value(gameObject, 1f, 0f, 1f).setOnComplete(() => {
                CountdownText.text = "1";
                LeanTween.value(gameObject, 1f, 0f, 1f).setOnComplete(() => {
                    CountdownText.text = string.Empty;
                    // Ramps timeScale linearly from 0 to 1 over 1.5 s; at 0.75 s the game runs at
                    // half speed.
                    LeanTween.value(gameObject, 0f, 1f, 1.5f).setOnUpdate((val) => {
                        Time.timeScale = val;
                    }).setOnComplete(()=> {
                        VELTEREL_WB_Singleton<GameManager>.Instance.isResuming = false;
                        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject);
                    }).setIgnoreTimeScale(true);
                }).setIgnoreTimeScale(true);
            }).setIgnoreTimeScale(true);
        }).setIgnoreTimeScale(true);
    }
}
