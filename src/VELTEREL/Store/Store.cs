/*
 * Initializes RalraTo virtual storage with a VirtualAssets set during init. It forwards buy and
 * restore requests to the UnityIAPManager singleton and relays completed purchases as an event
 * carrying the product's store-specific id.
 */
using System;
using UnityEngine;

namespace VELTEREL.Store
{
	public class Store : VELTEREL_WB_Singleton<Store> , IInitCallBack
	{
		public delegate void StoreMarketPurchaseEvent(string prodID);
		public static event StoreMarketPurchaseEvent onStorePurchase;


		public void Init(Action callBack)
		{
			RalraTo.VirtualStorage.Initialize (new RalraTo.VirtualAssets ());			
			InitComplete ();
			callBack ();
		}

		void InitComplete()
		{
			UISplashScreen.UnRegisterSingleton (this.gameObject);
		}

		public void BuyMarketItemWithID(string id)
		{
			try {
				VELTEREL_WB_Singleton<UnityIAPManager>.Instance.BuyProduct (id);
			} catch (Exception e) {
				Debug.LogException (e);
			}
		}

		public void RestoreTransactions()
		{
			VELTEREL_WB_Singleton<UnityIAPManager>.Instance.RestorePurchases ();

		}

		public void NotifyOnStorePruchase (UnityEngine.Purchasing.Product p)
		{
			if (onStorePurchase != null) {
				onStorePurchase (p.definition.storeSpecificId);
			}
		}
	}
}
