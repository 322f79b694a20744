/*
 * Runs one store button. On enable it gets its product ID from the IAP manager by prodIDIndex and
 * fills the price and title text from that manager's data. Initialize instead sets the ID, price,
 * description and icon directly, then raises sbhInit with this object. BuyMarketItem sends the
 * purchase to the store, except that a non-consumable already held is refused with a notice;
 * ResetToDefaults blanks the icon.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using RalraTo;
using UnityEngine.UI;

namespace VELTEREL.Store
{
    public class StoreBuyHelper : MonoBehaviour, IResetToDefaults 
    {
        public int prodIDIndex;
        public Text priceField;
        public Text descriptionField;
        public Image icon;

        private string prod_id;

        public delegate void SBHInit (GameObject obj);
        public static event SBHInit sbhInit;
        
        void OnEnable()
        {
            // Each enable overwrites prod_id from the index, replacing any ID that an earlier
            // Initialize call set.
            prod_id                                     = VELTEREL_WB_Singleton<UnityIAPManager>.Instance.GetProductIDForIndex(prodIDIndex);
            UpdatePriceDetails();
            UpdateDetails();
        }
        
        void UpdateDetails()
        {
            VELTEREL_IAPData _iapData                        = VELTEREL_WB_Singleton<UnityIAPManager>.Instance.GetIAPDataFor(prod_id);
            // The title is set only when data exists for the product and a description field is
            // assigned.
            if(_iapData != null && descriptionField != null)
                descriptionField.text                   = _iapData.title;
        }

        void UpdatePriceDetails()
		{
            if(priceField != null)
                priceField.text                         = GetPrice(prod_id);
		}

        public void Initialize(string id, string priceText, string description)
        {
            prod_id                                     = id;
            
            if(icon != null)
                icon.sprite                             = VELTEREL_WB_Singleton<SpritesManager>.Instance.GetUIIconFor(id);

            if(priceField != null)
                priceField.text                         = priceText;
            
            if(descriptionField != null)
                descriptionField.text                   = description;   

            // Listeners receive this button's GameObject after its fields are set.
            if(sbhInit != null)
                sbhInit(gameObject);
        }

        public void BuyMarketItem()
        {
            VELTEREL_IAPData _iapData                        = VELTEREL_WB_Singleton<UnityIAPManager>.Instance.GetIAPDataFor(prod_id);
            if(_iapData.iapType == VELTEREL_IAPData.IAPType.NonConsumable)
            {
                // A non-consumable counts as owned whenever its virtual storage balance is not
                // zero.
                if(VirtualStorage.GetItemBalance(prod_id) == 0)
                {
                    Debug.Log("Buying Market Item: " + prod_id);
                    VELTEREL_WB_Singleton<Store>.Instance.BuyMarketItemWithID(prod_id);
                }
                else
                {
                    Debug.Log("Market Item already purchased: " + prod_id);
                    VELTEREL_WB_Singleton<UISystem>.Instance.ShowGenericUINotification("ALREADY PURCHASED!", UISystem.NotificationLocation.Top);
                }
            }
            else
            {
                VELTEREL_WB_Singleton<Store>.Instance.BuyMarketItemWithID(prod_id);
            }
        }

        public void BuyVirtualItem()
        {
        }

        public string GetPrice(string productId)
        {
            var meta = VELTEREL_WB_Singleton<UnityIAPManager>.Instance.GetProductMetadata(productId);
            if(meta != null)
            {
                // A price of 0 or 0.01 shows Buy instead of the localized string, as does a
                // product with no metadata.
                if(meta.localizedPrice == 0.01m || meta.localizedPrice == 0)
                    return "Buy";    
                else
                    return meta.localizedPriceString;
            }       
            return "Buy";
        }

        public void ResetToDefaults()
        {
            // Blanks the icon so a reused button shows no old sprite until Initialize sets one.
            if(icon != null)
                icon.sprite         = VELTEREL_WB_Singleton<SpritesManager>.Instance.GetEmptySprite();
        }
    }
}
