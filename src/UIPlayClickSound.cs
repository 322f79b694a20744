/*
 * Plays the UIClick clip on pointer press, before any click is registered on release.
 */
using UnityEngine.EventSystems;

public class UIPlayClickSound : UnityEngine.MonoBehaviour, IPointerDownHandler {
    public void OnPointerDown(PointerEventData eventData) {
        VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("UIClick");
    }
}
