/*
 * Shows the balance of one virtual currency in a text field. The balance is read directly on
 * enable, on Start and when storage finishes initialising, and is animated when that currency's
 * balance changes; an update for any other item causes a plain re-read.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICurrencyReader : MonoBehaviour {
	public Text Amount;

	public RalraTo.VirtualAssets.VID CurrencyID;

	private int currAmount;

	void OnEnable()
	{
		RalraTo.VirtualItem.onItemBalanceUpdated += HandleonVirtualItemBalanceUpdated;
		RalraTo.VirtualStorage.onVirtualStorageInit += HandleonVirtualStorageInit;

		ReadCurrency();
	}

	void OnDisable()
	{
		RalraTo.VirtualItem.onItemBalanceUpdated -= HandleonVirtualItemBalanceUpdated;
		RalraTo.VirtualStorage.onVirtualStorageInit -= HandleonVirtualStorageInit;
	}

	void HandleonVirtualStorageInit ()
	{
		currAmount = RalraTo.VirtualStorage.GetItemBalance(RalraTo.VirtualAssets.GetVIDString(CurrencyID));
		SetAmount(currAmount);
	}

	void HandleonVirtualItemBalanceUpdated (RalraTo.VirtualItem vi, int balance, int amountAdded)
	{
		if(vi.ItemID.Equals(RalraTo.VirtualAssets.GetVIDString(CurrencyID)))
		{
			currAmount = balance;
			// The tween starts at the balance before the change. For example, balance 120 with 20
			// added counts up from 100 to 120 over 0.7 s, regardless of time scale.
			var startVal = currAmount - amountAdded;

			LeanTween.value(gameObject,SetAmount,startVal,balance,0.7f).setEase(LeanTweenType.easeOutSine).setIgnoreTimeScale(true);
		}
		else
		{
			ReadCurrency();
		}
	}

	void Start()
	{
		ReadCurrency();
	}

	void ReadCurrency()
	{
		currAmount = RalraTo.VirtualStorage.GetItemBalance(RalraTo.VirtualAssets.GetVIDString(CurrencyID));
		SetAmount(currAmount);
	}

	void SetAmount(float value)
	{
		// FloorToInt keeps the tween's in-between values whole, so 107.6 shows as 107.
		Amount.text = Mathf.FloorToInt (value).ToString();
	}
}
