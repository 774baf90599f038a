// Stand-in for Unity's in-app purchasing service. This is not Unity: it was written for this
// project so the game's code can run here. The store answers every purchase unpaid (declined);
// only a test can make it answer paid, through UnityPurchasing.StoreAnswer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension { public interface IPurchasingModule { } }

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete }
    public enum InitializationFailureReason { }
    public enum PurchaseFailureReason { PaymentDeclined }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public static class GooglePlay { public const string Name = "GooglePlay"; }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() => instance;
    }

    // Store-specific ids of a product: new IDs { { "gp_id", GooglePlay.Name }, ... }.
    public class IDs : IEnumerable
    {
        private readonly Dictionary<string, string> idByStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (var store in stores)
                idByStore[store] = id;
        }

        internal string For(string store) => idByStore.TryGetValue(store, out var id) ? id : null;

        public IEnumerator GetEnumerator() => idByStore.GetEnumerator();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();

        private ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // Only the GooglePlay id becomes the store-specific id, whatever the platform; Unity
            // picks the id for the store the game actually runs on.
            var storeId = storeIDs?.For(GooglePlay.Name) ?? id;
            // A plain price per product: $0.99, $1.99, $2.99, ...
            var price = "$" + (0.99 + products.Count).ToString("0.00", CultureInfo.InvariantCulture);
            products.Add(new Product(new ProductDefinition(id, storeId), new ProductMetadata(price)));
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }
        internal ProductDefinition(string id, string storeSpecificId) { this.id = id; this.storeSpecificId = storeSpecificId; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; }
        internal ProductMetadata(string price) { localizedPriceString = price; }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        /// <summary>
        /// Always true here, whereas in Unity it reflects what the store reported for the product.
        /// </summary>
        public bool availableToPurchase => true;
        public string receipt { get; internal set; }

        internal Product(ProductDefinition definition, ProductMetadata metadata)
        { this.definition = definition; this.metadata = metadata; }
    }

    public class ProductCollection
    {
        public Product[] all { get; }
        internal ProductCollection(Product[] all) { this.all = all; }

        public Product WithID(string id) =>
            Array.Find(all, p => p.definition.id == id) ?? Array.Find(all, p => p.definition.storeSpecificId == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    }

    public static class UnityPurchasing
    {
        // Test seam, reachable from the tests alone: whether the store takes payment for a product.
        internal static Func<Product, bool> StoreAnswer = p => false;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (listener == null) throw new ArgumentNullException(nameof(listener));
            if (builder == null) throw new ArgumentNullException(nameof(builder));
            // Unlike Unity, which initializes asynchronously after querying the store, this stub
            // calls OnInitialized at once, inside Initialize, and never calls OnInitializeFailed.
            listener.OnInitialized(new StoreController(listener, builder.products.ToArray()), new ExtensionProvider());
        }
    }

    // Receipts the stand-in itself issued as paid; the validator accepts exactly these.
    internal static class IssuedReceipts
    {
        private static readonly HashSet<string> issued = new HashSet<string>();

        internal static string Issue()
        {
            var receipt = "standin-receipt-" + Guid.NewGuid().ToString("N");
            lock (issued) issued.Add(receipt);
            return receipt;
        }

        internal static bool WasIssued(string receipt)
        {
            if (receipt == null) return false;
            lock (issued) return issued.Contains(receipt);
        }
    }

    internal class StoreController : IStoreController
    {
        private readonly IStoreListener listener;
        public ProductCollection products { get; }

        internal StoreController(IStoreListener listener, Product[] products)
        { this.listener = listener; this.products = new ProductCollection(products); }

        public void InitiatePurchase(Product product)
        {
            if (product == null) throw new ArgumentNullException(nameof(product));
            var answer = UnityPurchasing.StoreAnswer;
            if (answer != null && answer(product))
            {
                product.receipt = IssuedReceipts.Issue();
                listener.ProcessPurchase(new PurchaseEventArgs(product));
                return;
            }
            Console.WriteLine("[purchase declined: " + product.definition.id + "]");
            listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }
    }

    internal class ExtensionProvider : IExtensionProvider
    {
        private readonly AppleExtensions apple = new AppleExtensions();
        public T GetExtension<T>() => apple is T extension ? extension : default;
    }

    internal class AppleExtensions : IAppleExtensions
    {
        // Nothing was ever bought here, so there is nothing to restore.
        public void RestoreTransactions(Action<bool> callback) => callback?.Invoke(false);
    }
}

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }

    // The stand-in holds no keys.
    public static class GooglePlayTangle { public static byte[] Data() => new byte[0]; }
    public static class AppleTangle { public static byte[] Data() => new byte[0]; }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appIdentifier) { }

        // Accepts only receipts the stand-in issued as paid; returns the receipt back.
        public string Validate(string receipt)
        {
            if (!IssuedReceipts.WasIssued(receipt))
                throw new IAPSecurityException("Receipt was not issued as paid by this store: " + (receipt ?? "(none)"));
            return receipt;
        }
    }
}
