using UnityEngine;
using System;
using UnityEngine.UI;

public class UITutorial : MonoBehaviour {

    public Animator ringAnim;

    public Animator fingerAnim;

    public static event Action<bool> onTutorialStatus;

    /// <summary>
    /// Paired with the unsubscribe in OnDisable, so a reused pooled overlay never holds two
    /// handlers.
    /// </summary>
    private void OnEnable() {
        UITutorialComponent.onComponentEvent += UITutorialComponent_onComponentEvent;
    }

    void OnDisable() {
        UITutorialComponent.onComponentEvent -= UITutorialComponent_onComponentEvent;
    }

    /// <summary>
    /// Recieved event from the component generating item. This event can be generated when the item is displayed
    /// on the screen or when someone clicks the component.
    /// </summary>
    /// <param name="compType"></param>
    private void UITutorialComponent_onComponentEvent(TutorialComponent compType) {
        // Only DropTab reacts here; other component types are ignored.
        switch (compType) {
            case TutorialComponent.DropTab:
                ringAnim.SetTrigger("Tap");
                break;
        }
    }

    public void Inititalize() {
        // Restarts both animators at time 0 of Def, so a reused overlay never resumes
        // mid-animation.
        ringAnim.Play("Def", -1, 0f);
        fingerAnim.Play("Def", -1, 0f);

        if(onTutorialStatus != null) {
            onTutorialStatus(true);
        }
    }

    public void Tap() {
        fingerAnim.SetTrigger("Tap");
    }

    public void CloseMenu() {

        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject, () => {
            // Listeners hear false only after the overlay is back in the pool.
            if (onTutorialStatus != null) {
                onTutorialStatus(false);
            }
        });
    }
}
