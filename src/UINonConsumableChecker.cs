/*
 * Shows one of two objects depending on whether the product at prodIDIndex has a positive stored
 * balance. Each time the component is enabled, it looks up the product ID and checks the balance
 * at once. While it stays enabled, it checks again on every item balance update.
 */
using RalraTo;
using UnityEngine;
using UnityEngine.UI;

public class UINonConsumableChecker : MonoBehaviour {
public int prodIDIndex;
public GameObject DisableObject;
    public GameObject EnableObject;

    string productID;

    private void OnEnable() {
        productID = VELTEREL_WB_Singleton<UnityIAPManager>.Instance.GetProductIDForIndex(prodIDIndex);

        CheckStatus();
        VirtualItem.onItemBalanceUpdated += VirtualItem_onItemBalanceUpdated;
    }

    private void OnDisable() {
        VirtualItem.onItemBalanceUpdated -= VirtualItem_onItemBalanceUpdated;
    }


    /// <summary>
    /// Ignores which item changed and how much was added, and simply rechecks this product on any
    /// balance update.
    /// </summary>
    private void VirtualItem_onItemBalanceUpdated(VirtualItem item, int balance, int amtAdded) {
        CheckStatus();
    }

    void CheckStatus() {
        // A balance of zero or less, including a product with no stored balance, shows
        // DisableObject and hides EnableObject.
        if(VirtualStorage.GetItemBalance(productID) > 0) {
            DisableObject.SetActive(false);
            EnableObject.SetActive(true);
        }
        else {
            DisableObject.SetActive(true);
            EnableObject.SetActive(false);
        }
    }
}
