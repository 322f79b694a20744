/*
 * Tutorial checkpoint that reacts the first time the local player enters its trigger. A Normal
 * trigger takes the "UI_Tutorial" object from the pool and freezes time; the next
 * UIMainGame.onStopBlock event restores time, returns that object to the pool and ends the step.
 * An End trigger instead marks the tutorial finished in GameManager and saves TutorialFinished as
 * 1 in PlayerPrefs. Disabling clears both flags so a reused trigger works again.
 */
using UnityEngine;

public class TutorialTrigger : MonoBehaviour
{
    public enum TriggerType
    {
        Normal,End
    }

    bool isPassed;
    bool isCompleted;

    public TriggerType type;

    GameObject tutObj;

    void OnEnable()
    {
        UIMainGame.onStopBlock += UIMainGame_onStopBlock;
    }

    void OnDisable()
    {
        UIMainGame.onStopBlock -= UIMainGame_onStopBlock;
        isPassed = false;
        isCompleted = false;
    }

    void UIMainGame_onStopBlock()
    {
        // Only a trigger already passed and not yet completed reacts, so stop events meant for
        // other triggers or repeated events are ignored.
        if (isPassed && !isCompleted)
        {
            VELTEREL_WB_Singleton<GameManager>.Instance.canTouchTutorialLevel = false;
            Time.timeScale = 1;
            isCompleted = true;
            if (tutObj != null)
            {
                VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(tutObj, null);
                tutObj = null;
            }
        }
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.attachedRigidbody != null && col.gameObject.Equals(VELTEREL_WB_Singleton<GameManager>.Instance.LocalPlayer))
        {
            if (!isPassed)
            {
                VELTEREL_WB_Singleton<GameManager>.Instance.canTouchTutorialLevel = true;
                isPassed = true;

                if (type == TriggerType.Normal)
                {
                    tutObj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_Tutorial", null);
                    Time.timeScale = 0;
                }
                else
                {
                    VELTEREL_WB_Singleton<GameManager>.Instance.isTutorialLevel = false;
                    VELTEREL_WB_Singleton<GameManager>.Instance.canTouchTutorialLevel = false;
                    PlayerPrefs.SetInt("TutorialFinished", 1);
                }

                
            }
        }
    }
}
