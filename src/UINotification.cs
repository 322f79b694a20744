/*
 * Returns a pooled notification to the ObjectPool a fixed time after it is enabled, 2.5 seconds by
 * default. CloseNotificationAfterSeconds replaces that timer with a new delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Tags;

public class UINotification : MonoBehaviour {
    float defLifeTime = 2.5f;

    private void OnEnable() {
        StartCoroutine(AutoCloseNotification(defLifeTime));
    }

    void OnDisable() {
        // Stops the pending timer so a notification that was disabled early is not returned to the
        // pool later by a stale coroutine.
        StopAllCoroutines();
    }

    IEnumerator AutoCloseNotification(float sec) {
        yield return new WaitForSeconds(sec);
        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject);
    }

    public void CloseNotificationAfterSeconds(float seconds) {
        // Stopping first leaves only the new delay in effect; otherwise the earlier timer could
        // still close the notification sooner.
        StopAllCoroutines();
        StartCoroutine(AutoCloseNotification(seconds));
    }
}
