/*
 * Loops an image fill from full to empty and back, mirroring the icon on x at each end.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UITimeIconAnim : MonoBehaviour {

    public Image FillImage;

    void OnEnable() {
        StartCoroutine(AnimateTime());
    }

    IEnumerator AnimateTime() {
        FillImage.fillAmount = 1f;
        int dir = -1;

        while (true) {
            yield return null;
            if (dir == -1) {
                // At 0.5 per second each sweep takes two seconds.
                FillImage.fillAmount -= (Time.deltaTime * 0.5f);
                if (FillImage.fillAmount <= 0f) {
                    dir *= -1;
                    // A negative x scale flips the image, so the refill runs mirrored.
                    transform.localScale = new Vector3(-1f, 1f, 1f);
                    FillImage.fillAmount = 0f;
                }
            } else if(dir == 1) {
                FillImage.fillAmount += (Time.deltaTime * 0.5f);
                if (FillImage.fillAmount >= 1f) {
                    dir *= -1;
                    transform.localScale = new Vector3(1f, 1f, 1f);
                    FillImage.fillAmount = 1f;
                }
            }
        }
    }
}
