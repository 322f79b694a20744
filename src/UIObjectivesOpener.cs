/*
 * Shows Indicator whenever the objectives manager reports a reward available to claim. It checks
 * once on enable and again on each objective status update while enabled. OpenObjectives leaves
 * opening the menu to GameManager.
 */
using static Tags;
using UnityEngine;

public class UIObjectivesOpener : MonoBehaviour {
    public GameObject Indicator;

    private void OnEnable() {
        VELTEREL_DR_ObjectivesManager.objectiveStatusUpdated += VELTEREL_DR_ObjectivesManager_objectiveStatusUpdated;
        CheckForUpdate();
    }

    private void OnDisable() {
        // Unsubscribing on disable keeps a disabled opener from reacting to status updates.
        VELTEREL_DR_ObjectivesManager.objectiveStatusUpdated -= VELTEREL_DR_ObjectivesManager_objectiveStatusUpdated;
    }

    private void VELTEREL_DR_ObjectivesManager_objectiveStatusUpdated() {
        CheckForUpdate();
    }

    public void OpenObjectives() {
        VELTEREL_WB_Singleton<GameManager>.Instance.OpenObjectivesMenu();
    }

    void CheckForUpdate() {
        if (VELTEREL_WB_Singleton<VELTEREL_DR_ObjectivesManager>.Instance.IsRewardAvaialable()) {
            Indicator.SetActive(true);
        } else {
            Indicator.SetActive(false);
        }
    }
}
