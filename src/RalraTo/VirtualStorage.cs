using System;
using System.Collections.Generic;

namespace RalraTo
{
	/// <summary>
	/// Balances of the virtual items, read from GameDataManager at Initialize and written back on
	/// every change: the consumable currency as currency data, the rest as virtual item data.
	/// </summary>
	public static class VirtualStorage
	{
		public static event Action onVirtualStorageInit;

		private static Dictionary<string, VirtualItem> items = new Dictionary<string, VirtualItem>();
		private static Dictionary<string, int> balances = new Dictionary<string, int>();

		public static void Initialize(IVirtualAssets assets)
		{
			items.Clear();
			balances.Clear();
			List<CurrencyData> currencies = GameDataManager.Instance.GetAllCurrencyData();
			List<VirtualItemsData> goods = GameDataManager.Instance.GetAllVirtualItemsData();

			foreach (VirtualItem item in assets.GetVirtualItems())
			{
				int balance = item.DefaultBalance;
				if (item.ItemType == VirtualItem.VirtualItemType.Consumable)
				{
					CurrencyData cd = currencies.Find(p => p.virtualCurrencyID.Equals(item.ItemID));
					if (cd != null)
					{
						balance = cd.balance;
					}
				}
				else
				{
					VirtualItemsData vd = goods.Find(p => p.virtualItemID.Equals(item.ItemID));
					if (vd != null)
					{
						balance = vd.balance;
					}
				}
				items[item.ItemID] = item;
				balances[item.ItemID] = balance;
			}

			if (onVirtualStorageInit != null)
			{
				onVirtualStorageInit();
			}
		}

		/// <summary>
		/// An unknown item reads 0.
		/// </summary>
		public static int GetItemBalance(string itemID)
		{
			int balance;
			return balances.TryGetValue(itemID, out balance) ? balance : 0;
		}

		public static VirtualItem.VirtualItemType GetVirtualItemType(string itemID)
		{
			VirtualItem item;
			return items.TryGetValue(itemID, out item) ? item.ItemType : VirtualItem.VirtualItemType.Consumable;
		}

		public static void GiveItem(string itemID, int amount)
		{
			SetItemBalance(itemID, GetItemBalance(itemID) + amount);
		}

		/// <summary>
		/// Nothing is checked here: callers make sure the balance covers the amount.
		/// </summary>
		public static void TakeItem(string itemID, int amount)
		{
			SetItemBalance(itemID, GetItemBalance(itemID) - amount);
		}

		/// <summary>
		/// Unknown items are ignored. With notify false the change is saved but not announced.
		/// </summary>
		public static void SetItemBalance(string itemID, int balance, bool notify = true)
		{
			VirtualItem item;
			if (!items.TryGetValue(itemID, out item))
			{
				return;
			}
			int added = balance - GetItemBalance(itemID);
			balances[itemID] = balance;

			if (item.ItemType == VirtualItem.VirtualItemType.Consumable)
			{
				GameDataManager.Instance.UpdateCurrencyDetails(item, balance);
			}
			else
			{
				GameDataManager.Instance.UpdateVirtualItemDetails(item, balance);
			}

			if (notify)
			{
				item.BalanceUpdated(balance, added);
			}
		}
	}
}
