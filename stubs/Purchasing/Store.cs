// Stand-in for Unity IAP (UnityEngine.Purchasing): configuration builder, purchasing module,
// UnityPurchasing.Initialize, the store controller and its Apple/Google extensions. The store is
// local and unpaid: initialisation answers on a later frame with the configured products (no
// prices), every purchase fails as cancelled by the user, restore finds nothing. Only a test can
// make it pay, through StandIn.TestPaying; receipt validation (Security.cs) still refuses.
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Test hooks and the callback queue of the stand-in store.
    /// </summary>
    public static class StandIn
    {
        /// <summary>
        /// Only tests set this. While false (the default) every InitiatePurchase ends in
        /// OnPurchaseFailed(UserCancelled); while true the store charges nobody but delivers the
        /// purchase to ProcessPurchase with a Google Play style receipt. The game never sets it.
        /// </summary>
        public static bool TestPaying;

        private static readonly List<string> s_confirmed = new List<string>();

        /// <summary>
        /// Transaction ids the store has closed, in order: by ConfirmPendingPurchase, or by
        /// ProcessPurchase answering Complete.
        /// </summary>
        public static IReadOnlyList<string> ConfirmedTransactions
        {
            get { lock (s_confirmed) return s_confirmed.ToArray(); }
        }

        internal static void RecordConfirmed(string transactionId)
        {
            lock (s_confirmed) s_confirmed.Add(transactionId);
        }

        /// <summary>Queues an SDK callback for the next frame.</summary>
        internal static void Post(Action callback)
        {
            UnityEngine.EngineLoop.Post(callback);
        }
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
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IGooglePlayConfiguration
    {
        void SetPublicKey(string key);
    }

    public interface IAppleConfiguration
    {
        void SetApplePromotionalPurchaseInterceptorCallback(Action<Product> callback);
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
        void RegisterPurchaseDeferredListener(Action<Product> callback);
        void SetStorePromotionVisibility(Product product, AppleStorePromotionVisibility visible);
        void ContinuePromotionalPurchases();
    }

    public interface IGooglePlayStoreExtensions
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private StandardPurchasingModule()
        {
            useFakeStoreUIMode = FakeStoreUIMode.StandardUser;
        }

        private static StandardPurchasingModule s_instance;

        public static StandardPurchasingModule Instance()
        {
            if (s_instance == null)
            {
                s_instance = new StandardPurchasingModule();
            }
            return s_instance;
        }

        public FakeStoreUIMode useFakeStoreUIMode { get; set; }
    }

    /// <summary>
    /// Collects the products and store settings the game configures before Initialize.
    /// </summary>
    public class ConfigurationBuilder
    {
        private readonly StoreConfiguration _configuration = new StoreConfiguration();
        private readonly List<ProductDefinition> _products = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        /// <summary>
        /// A new builder for the given module; the stand-in has the one local store whatever the
        /// module.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public bool useCloudCatalog { get; set; }
        public bool useCatalogProvider { get; set; }

        internal List<ProductDefinition> products
        {
            get { return _products; }
        }

        internal StoreConfiguration configuration
        {
            get { return _configuration; }
        }

        /// <summary>
        /// Returns the store configuration seen through T (Google Play or Apple).
        /// </summary>
        public T Configure<T>()
        {
            if (_configuration is T configuration)
            {
                return configuration;
            }
            throw new ArgumentException("No store configuration of type " + typeof(T).Name);
        }

        /// <summary>
        /// Registers a product; adding an id a second time replaces the first registration.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            _products.RemoveAll(p => p.id == id);
            _products.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }

    /// <summary>
    /// The settings kept by Configure&lt;T&gt;. Nothing reads the public key (no receipt is ever
    /// accepted) and no App Store promotion ever arrives for the interceptor.
    /// </summary>
    internal class StoreConfiguration : IGooglePlayConfiguration, IAppleConfiguration
    {
        internal string googlePublicKey;
        internal Action<Product> promotionalPurchaseInterceptor;

        public void SetPublicKey(string key)
        {
            googlePublicKey = key;
        }

        public void SetApplePromotionalPurchaseInterceptorCallback(Action<Product> callback)
        {
            promotionalPurchaseInterceptor = callback;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Starts the store. The listener hears the result on a later frame: OnInitialized with
        /// the configured products, or OnInitializeFailed(NoProductsAvailable) when none was
        /// added.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (listener == null)
            {
                throw new ArgumentNullException("listener");
            }
            if (builder == null)
            {
                throw new ArgumentNullException("builder");
            }

            List<Product> products = new List<Product>();
            foreach (ProductDefinition definition in builder.products)
            {
                products.Add(new Product(definition));
            }

            StandIn.Post(() =>
            {
                if (products.Count == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                LocalStore store = new LocalStore(listener, new ProductCollection(products));
                listener.OnInitialized(store, store);
            });
        }
    }

    /// <summary>
    /// The controller and extension provider handed to OnInitialized.
    /// </summary>
    internal class LocalStore : IStoreController, IExtensionProvider
    {
        private readonly IStoreListener _listener;
        private readonly ProductCollection _products;
        private readonly LocalStoreExtensions _extensions;
        private readonly HashSet<string> _unconfirmed = new HashSet<string>();
        private int _orderCount;

        internal LocalStore(IStoreListener listener, ProductCollection products)
        {
            _listener = listener;
            _products = products;
            _extensions = new LocalStoreExtensions();
        }

        public ProductCollection products
        {
            get { return _products; }
        }

        public T GetExtension<T>()
        {
            if (_extensions is T extension)
            {
                return extension;
            }
            return default(T);
        }

        /// <summary>
        /// Answers on a later frame. Unless a test switched StandIn.TestPaying on, the user
        /// cancels; a product this store does not sell is unavailable.
        /// </summary>
        public void InitiatePurchase(Product product)
        {
            if (product == null)
            {
                return;
            }

            Product own = _products.WithID(product.definition.id);
            if (own == null || !own.availableToPurchase)
            {
                StandIn.Post(() => _listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
                return;
            }

            if (!StandIn.TestPaying)
            {
                StandIn.Post(() => _listener.OnPurchaseFailed(own, PurchaseFailureReason.UserCancelled));
                return;
            }

            _orderCount++;
            string transactionId = string.Format("GPA.{0:D4}-{1}", _orderCount, Guid.NewGuid().ToString("N").Substring(0, 16));
            string receipt = MakeReceipt(own, transactionId);
            StandIn.Post(() =>
            {
                own.SetReceipt(transactionId, receipt);
                _unconfirmed.Add(transactionId);
                PurchaseProcessingResult result = _listener.ProcessPurchase(new PurchaseEventArgs(own));
                if (result == PurchaseProcessingResult.Complete)
                {
                    Close(transactionId);
                }
            });
        }

        /// <summary>
        /// Closes the product's open transaction; a product with none open is ignored.
        /// </summary>
        public void ConfirmPendingPurchase(Product product)
        {
            if (product == null || string.IsNullOrEmpty(product.transactionID))
            {
                return;
            }
            Close(product.transactionID);
        }

        private void Close(string transactionId)
        {
            if (_unconfirmed.Remove(transactionId))
            {
                StandIn.RecordConfirmed(transactionId);
            }
        }

        /// <summary>
        /// A Unity receipt in the Google Play form: Store, TransactionID and a Payload holding the
        /// purchase data ("json") and its signature. The stand-in cannot sign, so the signature is
        /// empty and no validator accepts it.
        /// </summary>
        private static string MakeReceipt(Product product, string transactionId)
        {
            // Plain JSON escapes (\" rather than \u0022), as store receipts have.
            JsonSerializerOptions options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            long purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            string purchaseData = JsonSerializer.Serialize(new
            {
                orderId = transactionId,
                productId = product.definition.storeSpecificId,
                purchaseTime = purchaseTime,
                purchaseState = 0,
                purchaseToken = Guid.NewGuid().ToString("N"),
            }, options);
            string payload = JsonSerializer.Serialize(new { json = purchaseData, signature = string.Empty }, options);
            return JsonSerializer.Serialize(new { Store = "GooglePlay", TransactionID = transactionId, Payload = payload }, options);
        }
    }

    /// <summary>
    /// The Apple and Google extensions. Restore finds nothing; there are no deferred or
    /// promotional purchases to deliver.
    /// </summary>
    internal class LocalStoreExtensions : IAppleExtensions, IGooglePlayStoreExtensions
    {
        private Action<Product> _deferredListener;
        private readonly Dictionary<string, AppleStorePromotionVisibility> _promotionVisibility = new Dictionary<string, AppleStorePromotionVisibility>();

        public void RestoreTransactions(Action<bool> callback)
        {
            if (callback != null)
            {
                StandIn.Post(() => callback(false));
            }
        }

        public void RegisterPurchaseDeferredListener(Action<Product> callback)
        {
            _deferredListener = callback;
        }

        public void SetStorePromotionVisibility(Product product, AppleStorePromotionVisibility visible)
        {
            if (product != null)
            {
                _promotionVisibility[product.definition.storeSpecificId] = visible;
            }
        }

        public void ContinuePromotionalPurchases()
        {
            // No promotional purchase is ever held back, so there is nothing to continue.
        }
    }
}
