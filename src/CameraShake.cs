/*
 * Shakes the camera sideways for a given time: ShakeCam resets state, starts a LeanTween that
 * fades shakeDamper from 1 to 0 over the same time, and starts a coroutine that moves the local x
 * each frame. The coroutine and the tween share shakeDamper, so the sway shrinks as the time runs
 * out.
 */
using UnityEngine;
using System.Collections;

public class CameraShake : MonoBehaviour {

    float shakeDuration;
    bool isShake;
    Vector3 shakeVec;

    float shakeDamper = 1f;
    int damperTweenId = -1;

    IEnumerator ShakeCameraUpdate() {
            while (isShake) {
            if (shakeDuration > 0) {
                // Cos times 180/PI times 0.5 swings about ±28.6, so the clamp flattens the peaks
                // at ±25 before damping.
                float amount = (Mathf.Cos(Time.time * 30) * 180 / Mathf.PI) * 0.5f;
                amount = Mathf.Clamp(amount, -25f, 25f);
                amount *= shakeDamper;
                // Maps -25..25 onto -1.2..1.2, which is amount times 0.048: an undamped 25 becomes
                // 1.2 units of x.
                amount = VELTEREL_Utilities.GetLinearlyInterpolatedYForX(amount, 25f, 1.2f, -25f, -1.2f);
                shakeDuration -= Time.deltaTime;
                transform.localPosition = new Vector3( amount, (transform.localPosition.y), transform.localPosition.z);
                yield return null;
            } else {
                isShake = false;
                shakeDuration = 0f;
                yield return null;
            }
        }
    }

    public void ShakeCam(float time) {
        // A shake still running gives way to this one.
        StopAllCoroutines();
        // Stops the old fade so that only one tween writes shakeDamper.
        LeanTween.cancel(damperTweenId);
        isShake = true;
        shakeDuration = time;
        shakeDamper = 1f;

        damperTweenId = LeanTween.value(gameObject, 1f, 0, time).setEase(LeanTweenType.easeOutSine).setOnUpdate(val => {
            shakeDamper = val;
        }).uniqueId;
        StartCoroutine(ShakeCameraUpdate());
    }
}
