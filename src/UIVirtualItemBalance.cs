/*
 * Shows the balance of one virtual item, reading the stored balance on enable and updating on each
 * balance event for the same item. With tweenBalance set the number counts up over half a second.
 */
using UnityEngine;
using RalraTo;
using UnityEngine.UI;

public class UIVirtualItemBalance : MonoBehaviour
{
    public RalraTo.VirtualAssets.VID VirtualItemID;

    public Text BalanceText;

    public bool tweenBalance = false;

    private void OnEnable()
    {
        VirtualItem.onItemBalanceUpdated += VirtualItem_onItemBalanceUpdated;
        RefreshBalance();
    }

    private void OnDisable()
    {
        VirtualItem.onItemBalanceUpdated -= VirtualItem_onItemBalanceUpdated;
    }

    private void VirtualItem_onItemBalanceUpdated(VirtualItem item, int balance, int amtAdded)
    {
        // Items match on their string ID, which is built from the VID enum.
        if(item.ItemID.Equals(VirtualAssets.GetVIDString(VirtualItemID)))
        {
            if(tweenBalance)
            {
                // Cancels any count still running so that the newest update wins.
                LeanTween.cancel(gameObject);
                // Counts from the old balance to the new one: balance 120 with 20 added runs 100
                // to 120, with the shown value cut down to a whole number.
                LeanTween.value(gameObject, balance - amtAdded, balance, 0.5f).setOnUpdate((float val) => {
                    BalanceText.text = ((int)val).ToString();
                }).setIgnoreTimeScale(true);
            } else
            {
                BalanceText.text = balance.ToString();
            }
        }
    }

    private void RefreshBalance()
    {
        BalanceText.text = VirtualStorage.GetItemBalance(VirtualAssets.GetVIDString(VirtualItemID)).ToString();
    }
}
