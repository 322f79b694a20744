/*
 * Broadcasts a component's tutorial type through a static event when OnComponentEvent is called.
 * UITutorial listens and plays its ring's Tap trigger for DropTab.
 */
using UnityEngine;
using System;

public enum TutorialComponent {
    DropTab,
    ArrowKey,
    ReloadButton
}

public class UITutorialComponent : MonoBehaviour {

    public static event Action<TutorialComponent> onComponentEvent;

    public TutorialComponent CompType;

    public void OnComponentEvent() {
        if (onComponentEvent != null) {
            onComponentEvent(CompType);
        }
    }
}
