// Stand-in for Unity IAP (UnityEngine.Purchasing): products, their definitions and store metadata,
// and the enums the store listener receives. The stand-in store has no prices: metadata carries an
// empty price string and a price of 0, so the game falls back to its own table prices.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable = 0,
        NonConsumable = 1,
        Subscription = 2,
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending,
    }

    public enum PurchaseFailureReason
    {
        ProductUnavailable,
        UserCancelled,
        DuplicateTransaction,
        Unknown,
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown,
    }

    public enum FakeStoreUIMode
    {
        StandardUser,
    }

    public enum AppleStorePromotionVisibility
    {
        Show,
    }

    /// <summary>
    /// What the game registered with ConfigurationBuilder.AddProduct. The stand-in store knows no
    /// per-store ids, so storeSpecificId is the registered id.
    /// </summary>
    public class ProductDefinition
    {
        internal ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    /// <summary>
    /// Store-side description of a product. The stand-in store has no price list, so every
    /// product reads an empty price string, a price of 0 and no currency.
    /// </summary>
    public class ProductMetadata
    {
        internal ProductMetadata()
        {
            localizedPriceString = string.Empty;
            localizedPrice = 0m;
            isoCurrencyCode = string.Empty;
        }

        public string localizedPriceString { get; private set; }
        public decimal localizedPrice { get; private set; }
        public string isoCurrencyCode { get; private set; }
    }

    public class Product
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

        /// <summary>
        /// Only a test-paid purchase (see StandIn.TestPaying) gives a product a receipt.
        /// </summary>
        public bool hasReceipt
        {
            get { return !string.IsNullOrEmpty(receipt); }
        }

        public string receipt { get; private set; }
        public string transactionID { get; private set; }

        internal void SetReceipt(string transactionId, string unityReceipt)
        {
            transactionID = transactionId;
            receipt = unityReceipt;
        }
    }

    /// <summary>
    /// The configured products, looked up by registered id or by store id.
    /// </summary>
    public class ProductCollection
    {
        private readonly Product[] _products;

        internal ProductCollection(List<Product> products)
        {
            _products = products.ToArray();
        }

        public Product[] all
        {
            get { return _products; }
        }

        public Product WithID(string id)
        {
            return Array.Find(_products, p => p.definition.id == id);
        }

        public Product WithStoreSpecificID(string id)
        {
            return Array.Find(_products, p => p.definition.storeSpecificId == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }
}
