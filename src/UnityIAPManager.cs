/*
 * Wraps Unity IAP for two products. Init registers them with the purchasing module, and purchases
 * granted from the iapVirtualItems table only after each receipt passes local validation.
 * BuyProduct starts a purchase, and the result returns through the IStoreListener callbacks:
 * ProcessPurchase validates and grants, OnPurchaseFailed reports, and OnInitialized re-applies
 * owned non-consumable items on Android. Init returns as soon as initialisation has started, so
 * IsInitialized stays false until OnInitialized stores the controller and extensions. All user
 * feedback goes through UISystem notifications.
 */
using System;
using System.Collections.Generic;
using VELTEREL.Store;
using RalraTo;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class UnityIAPManager : VELTEREL_WB_Singleton<UnityIAPManager>, IStoreListener, IInitCallBack
{

    /// <summary>
    /// Both fields are set only in OnInitialized, and IsInitialized tests them together.
    /// </summary>
    private IStoreController _controller;
    private IExtensionProvider _extensions;
    private GameObject WaitLoadUI;
    /// <summary>
    /// Raised after the items for a validated purchase have been granted.
    /// </summary>
    public static event Action onSuccessfulIAPPurchase;
    /// <summary>
    /// Keyed by store product ID. Each entry lists the virtual items and amounts a purchase grants,
    /// plus its consumable type. The non-consumable entry grants an item whose ID is the product ID
    /// itself, and ProcessSuccessfulPruchaseOfProduct checks that item's balance to avoid granting
    /// twice.
    /// </summary>
    private Dictionary<string, VELTEREL_IAPData> iapVirtualItems = new Dictionary<string, VELTEREL_IAPData>
    {
        {
            "velterel_mp_remove_ads_1",
            new VELTEREL_IAPData(
                "velterel_mp_remove_ads_1",
                "Remove Ads",
                new List<VELTEREL_IAPVirtualItemData>
                {
                    new VELTEREL_IAPVirtualItemData("velterel_mp_remove_ads_1",1),
                    new VELTEREL_IAPVirtualItemData("Gems", 1000),
                },
                string.Empty,
                VELTEREL_IAPData.IAPType.NonConsumable)
        },
        {
            "velterel_mp_gems_pack_1",
            new VELTEREL_IAPData(
                "velterel_mp_gems_pack_1",
                "1000 Gems",
                new List<VELTEREL_IAPVirtualItemData>
                {
                    new VELTEREL_IAPVirtualItemData("Gems", 1000),
                },
                string.Empty,
                VELTEREL_IAPData.IAPType.Consumable)
        },
    };

    public void Init(Action callBack)
    {
        InitUnityIAP();
        UISplashScreen.UnRegisterSingleton(gameObject);
        callBack();
    }

    void InitUnityIAP()
    {

        // Registers the same IDs and types as the table; AddProduct gets no store-specific
        // overrides, so each storeSpecificId equals its table key.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        
                builder.Configure<UnityEngine.Purchasing.IGooglePlayConfiguration>().SetPublicKey(("YOUR_GOOGLE_PLAY_PUBLIC_KEY"));
                builder.AddProduct("velterel_mp_remove_ads_1", ProductType.NonConsumable);
                builder.AddProduct("velterel_mp_gems_pack_1", ProductType.Consumable);
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Hides the wait display whenever focus changes, whether gained or lost, if one is set.
    /// </summary>
    void OnApplicationFocus(bool isFocus)
    {
        if (WaitLoadUI != null)
        {
            WaitLoadUI.SetActive(false);
        }

    }

    /// <summary>
    /// A purchase counts as valid only if some product in the receipt matches the purchased
    /// storeSpecificId, and a validation exception marks it invalid. Complete is returned in every
    /// case, so Unity IAP treats the transaction as finished whether or not items were granted.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        var validPurchase = true;

        validPurchase = false;
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
            AppleTangle.Data(), Application.identifier);
        try
        {
            // On Google Play, result has a single product ID.
            // On Apple stores, receipts contain multiple products.
            var result = validator.Validate(e.purchasedProduct.receipt);
            foreach (IPurchaseReceipt productReceipt in result)
            {
                if (productReceipt.productID.Equals(e.purchasedProduct.definition.storeSpecificId))
                {
                    validPurchase = true;
                }
            }
        }
        catch (IAPSecurityException)
        {
            validPurchase = false;
            Debug.Log("Invalid receipt, fraud purchase detected!");
        }

        if (validPurchase)
        {
            // Grants first and then notifies the store menu, both keyed by the store-specific ID
            // that matches the table keys.
            ProcessSuccessfulPruchaseOfProduct(e.purchasedProduct.definition.storeSpecificId);
            Store.Instance.NotifyOnStorePruchase(e.purchasedProduct);
        }
        else
        {
            UISystem.Instance.ShowGenericUINotification("Invalid Purchase");
        }

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        Debug.Log("Purchase failed: " + i.definition.id);
        Debug.Log(p);

        var iap = GetIAPDataFor(i.definition.id);
        UISystem.Instance.ShowGenericUINotification("Purchase Failed - " + iap.description);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        _controller = controller;
        _extensions = extensions;

        // On Android, each product that already holds a receipt has its items set rather than
        // added, and only for items that VirtualStorage classes as NonConsumable. Rerunning this
        // at every launch therefore leaves balances unchanged.
        if (Application.platform == RuntimePlatform.Android)
        {
            foreach (var item in controller.products.all)
            {
                if (item.hasReceipt)
                {
                    var iap = GetIAPDataFor(item.definition.storeSpecificId);
                    var itemsToGive = iap.listOfItemsToBeGiven;
                    for (var i = 0; i < itemsToGive.Count; i++)
                    {
                        if (VirtualStorage.GetVirtualItemType(itemsToGive[i].itemID) == VirtualItem.VirtualItemType.NonConsumable)
                        {
                            VirtualStorage.SetItemBalance(itemsToGive[i].itemID, itemsToGive[i].amountToBeGiven, false);
                        }
                    }
                }
            }
        }

        Debug.Log("Unity IAP Initialized");
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("Billing failed to initialize!");
        switch (error)
        {
            case InitializationFailureReason.AppNotKnown:
                Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
                break;
            case InitializationFailureReason.PurchasingUnavailable:
                Debug.Log("Billing disabled!");
                break;
            case InitializationFailureReason.NoProductsAvailable:
                Debug.Log("No products available for purchase!");
                break;
        }
    }

    public bool IsInitialized()
    {
        return _controller != null && _extensions != null;
    }

    /// <summary>
    /// When the store is uninitialised or the product is missing or unavailable, this only logs.
    /// Otherwise the result arrives later through ProcessPurchase or OnPurchaseFailed.
    /// </summary>
    public void BuyProduct(string prodID)
    {
        if (IsInitialized())
        {
            var product = _controller.products.WithID(prodID);

            //turn off purchasing and show already purchased when non-consumable items already bought
            if (product != null && product.definition.type == ProductType.NonConsumable && product.hasReceipt)
            {
                UISystem.Instance.ShowGenericUINotification("Already Purchased!");
                return;
            }

            if (product != null && product.availableToPurchase)
            {
                Debug.Log("Purchasing product: " + prodID);
                _controller.InitiatePurchase(prodID);
            }
            else
            {
                Debug.Log("<color=red>BuyProductID: FAIL " + prodID + ": is not found or is not available for purchase</color>");
            }
        } else {
            Debug.Log("<color=red>Store not initialized!</color>");
        }
    }

    public void RestorePurchases()
    {
        // Queued before the initialisation check, so offline users see this notice first and the
        // offline notice after it.
        UISystem.Instance.ShowGenericUINotification("RESTORING PURCHASES");
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Store Not initialized.");
            UISystem.Instance.ShowGenericUINotification("Internet Offline!");
            return;
        }

        // Only Apple platforms restore explicitly; on Android, owned non-consumables are
        // re-applied in OnInitialized instead.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");
            var apple = _extensions.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) => {
                Debug.Log("RestorePurchases continuing: " + result +
                    ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    private void ProcessSuccessfulPruchaseOfProduct(string prodID)
    {
        Debug.Log("Successful purchase: " + prodID);
        
        var iap = GetIAPDataFor(prodID);
        var itemsToGive = iap.listOfItemsToBeGiven;

        // A non-consumable grants only while its own item's balance is zero. For example, once a
        // first grant has set that item to 1, processing it again adds nothing, including no
        // further 1000 Gems. Consumables grant on every purchase.
        if (iap.iapType == VELTEREL_IAPData.IAPType.NonConsumable)
        {
            if (VirtualStorage.GetItemBalance(iap.iapProductID) == 0)
            {
                for (var i = 0; i < itemsToGive.Count; i++)
                {
                    VirtualStorage.GiveItem(itemsToGive[i].itemID, itemsToGive[i].amountToBeGiven);
                }
            }
        }
        else // consumable
        {
            for (var i = 0; i < itemsToGive.Count; i++)
            {
                VirtualStorage.GiveItem(itemsToGive[i].itemID, itemsToGive[i].amountToBeGiven);
            }
        }

        if (onSuccessfulIAPPurchase != null)
        {
            onSuccessfulIAPPurchase();
        }

        UISystem.Instance.ShowGenericUINotification("Purchased - " + iap.description);
    }

    public VELTEREL_IAPData GetIAPDataFor(string prodID)
    {
        if (iapVirtualItems.ContainsKey(prodID))
        {
            return iapVirtualItems[prodID];
        }
        return null;
    }

    /// <summary>
    /// Returns null when the store is uninitialised or the ID is unknown.
    /// </summary>
    public ProductMetadata GetProductMetadata(string prodID)
    {
        if (IsInitialized())
        {
            var product = _controller.products.WithID(prodID);
            if (product != null)
            {
                return product.metadata;
            }
            return null;
        }
        return null;
    }

    public string GetProductIDForIndex(int index)
    {
        // Copies the keys into a list so they can be indexed; a negative or too-large index
        // returns an empty string instead of throwing.
        var keys = new List<string>(iapVirtualItems.Keys);
        if (index < 0 || index >= keys.Count)
        {
            return string.Empty;
        }
        else 
        {
            return keys[index];
        }
    }
}
