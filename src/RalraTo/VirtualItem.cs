using System;

namespace RalraTo
{
	/// <summary>
	/// An item the virtual storage keeps a balance of; every balance change is announced with the
	/// new balance and the amount added.
	/// </summary>
	public class VirtualItem
	{
		public enum VirtualItemType
		{
			Consumable,
			NonConsumable,
		}

		public static event Action<VirtualItem, int, int> onItemBalanceUpdated;

		public readonly string ItemID;
		public readonly string Name;
		public readonly string Description;
		public readonly VirtualItemType ItemType;

		/// <summary>
		/// The balance before anything is saved.
		/// </summary>
		public readonly int DefaultBalance;
		public readonly string IconID;

		public VirtualItem(string itemID, string name, string description, VirtualItemType itemType, int defaultBalance, string iconID)
		{
			ItemID = itemID;
			Name = name;
			Description = description;
			ItemType = itemType;
			DefaultBalance = defaultBalance;
			IconID = iconID;
		}

		internal void BalanceUpdated(int balance, int amountAdded)
		{
			if (onItemBalanceUpdated != null)
			{
				onItemBalanceUpdated(this, balance, amountAdded);
			}
		}
	}
}
