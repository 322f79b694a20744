/*
 * Lists every game objective as a pooled UI_Objective entry under ObjsContainer, building one
 * entry per frame each time the menu is enabled. After all entries exist, those with any progress
 * are moved to the top, then claimable ones are moved above them. Entries from the previous
 * opening are first returned to the pool, so reopening does not duplicate the list.
 */
using static Tags;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIObjectivesMenu : MonoBehaviour {
    public GameObject ObjsContainer;

    List<GameObject> objsList = new List<GameObject>();

    private void OnEnable() {
        ResetMenu();
        StartCoroutine(LoadObjectives());
    }

    IEnumerator LoadObjectives() {
        var objs = VELTEREL_WB_Singleton<VELTEREL_DR_ObjectivesManager>.Instance.GetGameObjectives();
        foreach (var o in objs.Values) {
            var obj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(GameTags.UI, "UI_Objective");
            obj.transform.SetParent(ObjsContainer.transform);
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;
            obj.GetComponent<UIObjective>().Initialize(o);

            objsList.Add(obj);
            // Spreads entry creation over frames, one objective per frame.
            yield return null;
        }

        // The order matters: the claimable pass runs last, so claimable entries end up above
        // entries that only have some progress.
        ShowMostCompletedObjectivesOnTop();
        BringCompletedObjectivesToTop();
    }

    void ShowMostCompletedObjectivesOnTop() {
        for (int i = 0; i < objsList.Count; i++) {
            var ui_obj = objsList[i].GetComponent<UIObjective>();

            if (ui_obj.GetCompletionPercentage() > 0f) {
                // Each match becomes the first sibling in list order, so the last matching entry
                // in objsList ends up at the very top.
                objsList[i].transform.SetAsFirstSibling();
            }
        }
    }

    void BringCompletedObjectivesToTop() {
        for (int i = 0; i < objsList.Count; i++) {
            if (objsList[i].GetComponent<UIObjective>().isRewardAvailable()) {
                objsList[i].transform.SetAsFirstSibling();
            }
        }
    }

    void ResetMenu() {
        for (int i = 0; i < objsList.Count; i++) {
            VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(objsList[i]);
        }
        objsList.Clear();
    }

    public void CloseMenu() {
        VELTEREL_WB_Singleton<GameManager>.Instance.CloseObjectivesMenu();
    }
}
