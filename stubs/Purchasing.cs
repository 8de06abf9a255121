// Stand-in for Unity IAP (UnityEngine.Purchasing), the store's billing service. The store answers unpaid: every
// purchase fails (PaymentDeclined) and restore finds nothing, unless a test's own call marks a product paid.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public class ProductMetadata
    {
        public string localizedPriceString;
        public string localizedTitle;
    }

    public class ProductDefinition
    {
        public string id;
        public ProductType type;
    }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
        public bool availableToPurchase = true;
        public bool hasReceipt;
    }

    public class ProductCollection
    {
        public Product[] all;
        public Product WithID(string id) { return Array.Find(all, p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(IPurchasingModule module, params IPurchasingModule[] modules) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition { id = id, type = type });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Products marked paid by a test's own call, per device (data folder): the next purchase of one succeeds;
        // a paid non-consumable is restored.
        static readonly Dictionary<string, HashSet<string>> paidByDevice = new Dictionary<string, HashSet<string>>();
        static HashSet<string> paid
        {
            get
            {
                string device = UnityEngine.Application.persistentDataPath;
                if (!paidByDevice.ContainsKey(device)) paidByDevice[device] = new HashSet<string>();
                return paidByDevice[device];
            }
        }
        public static void MarkPaidForTest(string productId) { paid.Add(productId); }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store { listener = listener };
            // Every product gets a fixed price string and its id as its title, unlike Unity IAP,
            // which fills these from the store's catalog.
            store.products.all = builder.products.ConvertAll(d => new Product { definition = d, metadata = new ProductMetadata { localizedPriceString = "$0.01", localizedTitle = d.id } }).ToArray();
            // OnInitialized runs before Initialize returns, whereas Unity IAP reports
            // initialization later and asynchronously.
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            public IStoreListener listener;
            public ProductCollection products { get; } = new ProductCollection();

            public void InitiatePurchase(Product product)
            {
                if (!paid.Remove(product.definition.id))
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                if (product.definition.type == ProductType.NonConsumable)
                {
                    product.hasReceipt = true;
                    paid.Add(product.definition.id);
                }
                // The returned PurchaseProcessingResult is discarded here, so Pending has no
                // effect; Unity IAP keeps a pending purchase until it is confirmed.
                listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            }

            public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

            public void RestoreTransactions(Action<bool> callback)
            {
                foreach (Product p in products.all)
                {
                    if (p.definition.type == ProductType.NonConsumable && paid.Contains(p.definition.id) && !p.hasReceipt)
                    {
                        p.hasReceipt = true;
                        listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = p });
                    }
                }
                callback(true);
            }
        }
    }
}
