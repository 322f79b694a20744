/*
 * Shows one statistic as text, read again each time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIStatValue : MonoBehaviour {

    public string StatID;
    public Text statValueText;

    private void OnEnable() {
        RefreshStat();
    }

    void RefreshStat() {
        statValueText.text = VELTEREL_WB_Singleton<GameStatistics>.Instance.GetStatValue(StatID).ToString();
    }
}
