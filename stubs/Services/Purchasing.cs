// Stand-in for Unity IAP (UnityEngine.Purchasing) and its receipt validation: a store that answers unpaid.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IExtensionProvider
    {
        /// <summary>Null for an extension the store does not have.</summary>
        T GetExtension<T>() where T : class;
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IGooglePlayConfiguration
    {
        void SetPublicKey(string key);
    }

    public sealed class ProductDefinition
    {
        internal ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            // Always the product id here; in Unity IAP the builder can give each store its own id.
            storeSpecificId = id;
            this.type = type;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public sealed class ProductMetadata
    {
        internal ProductMetadata(decimal localizedPrice)
        {
            this.localizedPrice = localizedPrice;
            localizedPriceString = "$" + localizedPrice.ToString("0.00", CultureInfo.InvariantCulture);
        }

        public decimal localizedPrice { get; private set; }
        public string localizedPriceString { get; private set; }
    }

    public sealed class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }

        public bool availableToPurchase
        {
            // Always true here; in Unity IAP a product that the store did not return is not
            // available to buy.
            get { return true; }
        }

        /// <summary>Null until a purchase is let through.</summary>
        public string receipt { get; internal set; }

        public bool hasReceipt
        {
            get { return !string.IsNullOrEmpty(receipt); }
        }
    }

    public sealed class ProductCollection
    {
        internal ProductCollection(Product[] all)
        {
            this.all = all;
        }

        public Product[] all { get; private set; }

        /// <summary>Null for an id not added to the builder.</summary>
        public Product WithID(string id)
        {
            return Array.Find(all, p => p.definition.id == id);
        }
    }

    public sealed class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public sealed class StandardPurchasingModule
    {
        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public sealed class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();
        private readonly GooglePlayConfiguration googlePlay = new GooglePlayConfiguration();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>Only IGooglePlayConfiguration is offered; the key is not used.</summary>
        public T Configure<T>() where T : class
        {
            return (T)(object)googlePlay;
        }

        /// <summary>A second product with the same id is ignored.</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (!definitions.Exists(d => d.id == id))
            {
                definitions.Add(new ProductDefinition(id, type));
            }
            return this;
        }

        private sealed class GooglePlayConfiguration : IGooglePlayConfiguration
        {
            public void SetPublicKey(string key)
            {
            }
        }
    }

    /// <summary>
    /// Initialize answers at once with OnInitialized and every added product available, no receipt, priced
    /// 0.99 (consumable) or 2.99 (non-consumable).
    /// </summary>
    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore(listener, builder.definitions);
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>
    /// What only a test calls: lets the next purchase be paid.
    /// </summary>
    public static class BillingStandIn
    {
        internal static bool letNextThrough;

        public static void LetNextPurchaseThrough()
        {
            letNextThrough = true;
        }
    }

    /// <summary>
    /// The billing service: every purchase is refused as unpaid, except one let through by BillingStandIn,
    /// which gets a receipt and goes to ProcessPurchase. Nothing is restored.
    /// </summary>
    internal sealed class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        internal const string ReceiptPrefix = "stand-in store receipt; product=";

        private readonly IStoreListener listener;

        internal StandInStore(IStoreListener listener, List<ProductDefinition> definitions)
        {
            this.listener = listener;
            products = new ProductCollection(definitions.ConvertAll(d =>
                new Product(d, new ProductMetadata(d.type == ProductType.Consumable ? 0.99m : 2.99m))).ToArray());
        }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(string productId)
        {
            Product product = products.WithID(productId);
            if (product == null)
            {
                Console.Error.WriteLine("[billing] purchase of " + productId + " refused (unknown product)");
                return;
            }
            if (!BillingStandIn.letNextThrough)
            {
                Console.Error.WriteLine("[billing] purchase of " + productId + " refused (unpaid)");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            BillingStandIn.letNextThrough = false;
            product.receipt = ReceiptPrefix + productId;
            Console.Error.WriteLine("[billing] purchase of " + productId + " paid");
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public T GetExtension<T>() where T : class
        {
            return this as T;
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            Console.Error.WriteLine("[billing] nothing to restore");
            callback?.Invoke(false);
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        /// <summary>
        /// Only the product id here; Unity IAP's receipts also give the transaction id and purchase
        /// date.
        /// </summary>
        string productID { get; }
    }

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    /// <summary>Nothing is decoded: no key material.</summary>
    public static class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return Array.Empty<byte>();
        }
    }

    /// <summary>Nothing is decoded: no key material.</summary>
    public static class AppleTangle
    {
        public static byte[] Data()
        {
            return Array.Empty<byte>();
        }
    }

    /// <summary>
    /// Reads back the receipts the stand-in store writes; the keys and app id are not checked.
    /// </summary>
    public sealed class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appId)
        {
        }

        /// <summary>Throws IAPSecurityException for a receipt the stand-in store did not write.</summary>
        public IPurchaseReceipt[] Validate(string receipt)
        {
            if (receipt == null || !receipt.StartsWith(StandInStore.ReceiptPrefix, StringComparison.Ordinal)
                || receipt.Length == StandInStore.ReceiptPrefix.Length)
            {
                throw new IAPSecurityException("Unreadable receipt");
            }
            return new IPurchaseReceipt[] { new Receipt(receipt.Substring(StandInStore.ReceiptPrefix.Length)) };
        }

        private sealed class Receipt : IPurchaseReceipt
        {
            internal Receipt(string productID)
            {
                this.productID = productID;
            }

            public string productID { get; private set; }
        }
    }
}
