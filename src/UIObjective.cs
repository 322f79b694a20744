/*
 * Displays the current active target of one objective: its text, progress count and bar, reward
 * amount and icon, and a claim button. Initialize stores the objective and pulls its active target
 * from the objectives manager. ClaimReward asks the manager to claim, then pulls the target again,
 * so the view shows whatever target the manager now reports as active. The menu uses
 * isRewardAvailable and GetCompletionPercentage to order its entries.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIObjective : MonoBehaviour {
public Text ObjectiveText;
    public Text ProgressCountText;
    public Text RewardAmtText;
    public Image RewardTypeIcon;
    public Image ProgressBarImg;
    public Button RewardButton;
    public Image ClaimedImage;

    VELTEREL_DR_Objective _obj;
    VELTEREL_DR_ObjectiveTarget currTarget;

    public void Initialize(VELTEREL_DR_Objective obj) {
        _obj = obj;
        RefreshObjective();
    }


    void MapTargetToUI() {
        ClaimedImage.enabled = false;
        ObjectiveText.text = currTarget.displayStr;
        ProgressCountText.text = string.Format("{0}/{1}", currTarget.curr, currTarget.target);
        // The float cast avoids integer division: 3 of 10 fills 0.3 instead of 0.
        ProgressBarImg.fillAmount = currTarget.curr / (float)currTarget.target;

        var reward = currTarget.reward;

        RewardAmtText.text = reward.count.ToString();
        RewardTypeIcon.sprite = VELTEREL_WB_Singleton<SpritesManager>.Instance.GetUIIconFor(VELTEREL_WB_Singleton<GameManager>.Instance.GetSpriteNameForVirtualItemID(reward.virtualItemID));

        // Only a Completed target makes the button clickable. Claimed shows the claimed badge,
        // InProgress keeps it hidden, and any other status leaves the badge off as set at the top
        // of this method.
        switch (currTarget.status) {
            case VELTEREL_DR_ObjectiveStatus.Completed:
                RewardButton.interactable = true;
                break;

            default:
                RewardButton.interactable = false;
                switch (currTarget.status) {
                    case VELTEREL_DR_ObjectiveStatus.InProgress:
                        ClaimedImage.enabled = false;
                        break;
                    case VELTEREL_DR_ObjectiveStatus.Claimed:
                        ClaimedImage.enabled = true;
                        break;
                    default:
                        break;
                }
                break;
        }
    }

    void RefreshObjective() {
        currTarget = VELTEREL_WB_Singleton<VELTEREL_DR_ObjectivesManager>.Instance.GetCurrentActiveTargetOfObjective(_obj.id);
        MapTargetToUI();
    }

    public bool isRewardAvailable() {
        // The null check lets this be called safely before Initialize has loaded a target.
        if(currTarget != null && currTarget.status == VELTEREL_DR_ObjectiveStatus.Completed) {
            return true;
        }
        return false;
    }

    public float GetCompletionPercentage() {
        // The whole expression is integer math, multiplied before dividing. With 3 of 10 the
        // result is 300 / 10 = 30. With 1 of 3 it is 100 / 3 = 33, truncated before it becomes a
        // float.
        return 100 * currTarget.curr / currTarget.target;
    }

    public void ClaimReward() {
        VELTEREL_WB_Singleton<VELTEREL_DR_ObjectivesManager>.Instance.ClaimReward(_obj.id);
        RefreshObjective();
    }
}
