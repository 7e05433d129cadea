// Stand-in for Unity IAP (UnityEngine.Purchasing): a billing stand-in with no store; every purchase ends unpaid unless a
// test's own call sets StandInStore.NextPurchasePaid. Initialization, purchases and restores answer on the next frame of
// the engine stand-in's loop, as the real store answers asynchronously. Also UnityEngine.Purchasing.Security (receipt
// validation) and the tangle classes Unity IAP generates into a project. Only the types and members the project calls.
//
// StandInStore.NextPurchasePaid: only a test sets this. Nothing in the stand-in or the project sets it to true.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using UnityEngine.Purchasing.Security;
using UnityEngine.StandIn;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Stand-in only, not a Unity IAP API: the store's one switch, and the receipts it issued.
    /// </summary>
    public static partial class StandInStore
    {
        /// <summary>
        /// Only a test sets this. When true, the next purchase started is paid: the listener's ProcessPurchase gets it, with
        /// a receipt; starting that purchase puts the switch back to false. While false, every purchase ends unpaid
        /// (OnPurchaseFailed with PaymentDeclined).
        /// </summary>
        public static bool NextPurchasePaid;

        internal const string StoreName = "StandInStore";
        static int lastTransaction;
        static readonly HashSet<string> issuedReceipts = new HashSet<string>();

        internal static bool TakeNextPurchasePaid()
        {
            bool paid = NextPurchasePaid;
            NextPurchasePaid = false;
            return paid;
        }

        internal static string IssueReceipt(string productId)
        {
            lastTransaction++;
            string receipt = StandInReceipt.Write(StoreName, "StandIn." + lastTransaction, productId, DateTime.UtcNow);
            issuedReceipts.Add(receipt);
            return receipt;
        }

        internal static bool Issued(string receipt)
        {
            return receipt != null && issuedReceipts.Contains(receipt);
        }
    }

    public enum ProductType { Consumable, NonConsumable }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum PurchaseProcessingResult { Complete }

    public static partial class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public static partial class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    /// <summary>A product's ids in each store. Kept, not used: with no store, the catalogue id is the only id.</summary>
    public partial class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> idByStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores) idByStore[store] = id;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return idByStore.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public partial class StandardPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        StandardPurchasingModule() { }

        public static StandardPurchasingModule Instance() { return instance; }
    }

    public partial class ConfigurationBuilder
    {
        readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type) { return AddProduct(id, type, null); }

        /// <summary>As in Unity IAP the catalogue is a set by product id: adding an id already there changes nothing.</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            if (!definitions.Exists(d => d.id == id)) definitions.Add(new ProductDefinition(id, type));
            return this;
        }

        internal ProductDefinition[] Definitions() { return definitions.ToArray(); }
    }

    public static partial class UnityPurchasing
    {
        /// <summary>
        /// Answers on the next frame: OnInitialized with every product of the catalogue, or, as Unity IAP does when no
        /// product is available, OnInitializeFailed(NoProductsAvailable) for an empty catalogue.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            ProductDefinition[] definitions = builder.Definitions();
            Engine.Later(() =>
            {
                if (definitions.Length == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                var products = new Product[definitions.Length];
                for (int i = 0; i < definitions.Length; i++) products[i] = new Product(definitions[i]);
                listener.OnInitialized(new StandInStoreController(listener, new ProductCollection(products)), new StandInExtensionProvider());
            });
        }
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
    }

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public partial class ProductDefinition
    {
        internal ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; private set; }
        public ProductType type { get; private set; }
    }

    /// <summary>
    /// There is no store, so no price: the metadata is a plain placeholder derived from nothing, not a price. localizedPrice
    /// is 0, localizedPriceString "-", isoCurrencyCode "" (no currency; empty rather than null, as the real metadata is a string).
    /// </summary>
    public partial class ProductMetadata
    {
        internal ProductMetadata() { }

        public decimal localizedPrice { get { return 0m; } }
        public string localizedPriceString { get { return "-"; } }
        public string isoCurrencyCode { get { return ""; } }
    }

    public partial class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata();
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
        /// <summary>Null until a paid purchase of the product; then that purchase's receipt.</summary>
        public string receipt { get; internal set; }
    }

    public partial class ProductCollection
    {
        readonly Product[] products;

        internal ProductCollection(Product[] products) { this.products = products; }

        public Product[] all { get { return products; } }

        public Product WithID(string id)
        {
            foreach (Product p in products) if (p.definition.id == id) return p;
            return null;
        }
    }

    public partial class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

        public Product purchasedProduct { get; private set; }
    }

    internal class StandInStoreController : IStoreController
    {
        readonly IStoreListener listener;

        internal StandInStoreController(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(string productId)
        {
            Product product = products.WithID(productId);
            if (product == null) Debug.LogWarning("Unable to purchase unknown product with id: " + productId);
            InitiatePurchase(product);
        }

        /// <summary>
        /// Answers on the next frame. Unpaid (OnPurchaseFailed, PaymentDeclined) unless a test set
        /// StandInStore.NextPurchasePaid, which this call takes back to false: then ProcessPurchase, with a receipt.
        /// </summary>
        public void InitiatePurchase(Product product)
        {
            if (product == null)
            {
                Debug.LogWarning("Trying to purchase null Product");
                return;
            }
            bool paid = StandInStore.TakeNextPurchasePaid();
            Engine.Later(() =>
            {
                if (!paid)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                product.receipt = StandInStore.IssueReceipt(product.definition.id);
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }
    }

    internal class StandInExtensionProvider : IExtensionProvider
    {
        readonly StandInAppleExtensions apple = new StandInAppleExtensions();

        public T GetExtension<T>() where T : IStoreExtension
        {
            if (apple is T) return (T)(object)apple;
            return default(T);
        }
    }

    internal class StandInAppleExtensions : IAppleExtensions
    {
        /// <summary>No store, nothing bought from one: nothing to restore. Calls back false on the next frame.</summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            Engine.Later(() => callback(false));
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string transactionID { get; }
        string productID { get; }
        DateTime purchaseDate { get; }
    }

    public partial class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }

    /// <summary>
    /// Accepts only receipts the stand-in store issued (its receipts are not signed, so the keys are not used) and throws
    /// IAPSecurityException for any other.
    /// </summary>
    public partial class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, byte[] unityChannelPublicKey, string appBundleId) { }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            if (!StandInStore.Issued(unityIAPReceipt)) throw new IAPSecurityException("Not a receipt of the stand-in store: " + unityIAPReceipt);
            return new IPurchaseReceipt[] { StandInReceipt.Read(unityIAPReceipt) };
        }
    }

    /// <summary>The stand-in store's receipt: {"Store":"StandInStore","TransactionID":..,"ProductID":..,"PurchaseDate":ISO 8601 UTC}.</summary>
    internal class StandInReceipt : IPurchaseReceipt
    {
        internal sealed class Json
        {
            public string Store;
            public string TransactionID;
            public string ProductID;
            public string PurchaseDate;
        }

        public string transactionID { get; private set; }
        public string productID { get; private set; }
        public DateTime purchaseDate { get; private set; }

        internal static string Write(string store, string transactionId, string productId, DateTime purchaseDate)
        {
            var json = new Json
            {
                Store = store,
                TransactionID = transactionId,
                ProductID = productId,
                PurchaseDate = purchaseDate.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture)
            };
            return JsonConvert.SerializeObject(json, Formatting.None);
        }

        internal static StandInReceipt Read(string receipt)
        {
            Json json;
            DateTime date;
            try
            {
                json = JsonConvert.DeserializeObject<Json>(receipt, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
            }
            catch (JsonException e)
            {
                throw new IAPSecurityException("Unreadable receipt: " + e.Message);
            }
            if (json == null || json.Store != StandInStore.StoreName || string.IsNullOrEmpty(json.TransactionID) || string.IsNullOrEmpty(json.ProductID)
                || !DateTime.TryParse(json.PurchaseDate, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out date))
                throw new IAPSecurityException("Not a receipt of the stand-in store: " + receipt);
            return new StandInReceipt { transactionID = json.TransactionID, productID = json.ProductID, purchaseDate = date };
        }
    }

    /// <summary>Generated by Unity IAP in a project, from the Google Play key. No store here, so no key: an empty array.</summary>
    public partial class GooglePlayTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }

    /// <summary>Generated by Unity IAP in a project, from Apple's root certificate. No store here, so none: an empty array.</summary>
    public partial class AppleTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }

    /// <summary>Generated by Unity IAP in a project, from the Unity Channel key. No store here, so no key: an empty array.</summary>
    public partial class UnityChannelTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }
}
