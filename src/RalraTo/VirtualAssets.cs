/*
 * Defines the two store items, a consumable gem currency and a non-consumable remove-ads product,
 * and maps VID values to item IDs.
 */
using UnityEngine;
using RalraTo;

namespace RalraTo
{
	public class VirtualAssets : IVirtualAssets 
	{
		public const string GEMS_ITEM_ID										= "Gems";

		public const string REMOVE_ADS_PRODUCT_ID 								= "velterel_mp_remove_ads_1";
	
		public enum VID
		{
			Gems,
		}

		public static VirtualItem GEMS 											= new VirtualItem(GEMS_ITEM_ID, "Gems", "Gems", VirtualItem.VirtualItemType.Consumable,0,string.Empty);

		public static VirtualItem REMOVE_ADS									= new VirtualItem(REMOVE_ADS_PRODUCT_ID, "Remove Ads", "Remove Ads", 
																					VirtualItem.VirtualItemType.NonConsumable, 0, string.Empty);

		/// <summary>
		/// Builds a new array on each call; both entries point to the same static items.
		/// </summary>
		public VirtualItem[] GetVirtualItems()
		{
			return new VirtualItem[]
			{
				GEMS,
                REMOVE_ADS,
			};
		}

		public static string GetVIDString(VID id)
		{
			switch(id)
			{
				case VID.Gems:
				{
					return GEMS_ITEM_ID;
				}
			}
			// Any VID without a case falls back to the gems ID.
			return GEMS_ITEM_ID;
		}
	}
}
