using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using ZIAP;

public class ZIAPManager : Singleton<ZIAPManager>, IStoreListener
{
    /// <summary>
    /// Outcome of an external purchase check, passed back through OnVerifyResult. Only ERROR leaves
    /// the purchase unconfirmed; the other three all confirm it.
    /// </summary>
    public enum VerifyResult
    {
        SUCCESS,
        FAILED,
        DUPLICATE,
        ERROR
    }

    public ZIAPManager()
    {
    }

    private IStoreController _storeController;
    private IExtensionProvider _storeExtensionProvider;

    private Dictionary<string, string> m_localizedPriceMap = new Dictionary<string, string>();
    private Dictionary<string, string> m_localReceipt = new Dictionary<string, string>();
    /// <summary>
    /// When set, ProcessPurchase hands the purchase to this handler and returns its result. If it
    /// returns Pending, OnVerifyResult must be called later to confirm the purchase. With several
    /// subscribers, only the last one's return value is used.
    /// </summary>
    public event Func<PurchaseEventArgs, PurchaseProcessingResult> onVerify;

    public event Action<string> onPurchaseSuccess;

    public event Action<string, PurchaseFailureReason> onPurchaseFailed;
    
    /// <summary>
    /// object -> IStoreController
    /// </summary>
    public event Action<IStoreController> onIAPInitialized;

    public event Action<bool> onRestoreTransactionFinished;

    private void Start()
    {
    }

    /// <summary>
    /// Fills both caches keyed by store-specific id. GetLocalizedPriceById and GetLocalReceipt look
    /// them up with GetPlatformIdentifier().
    /// </summary>
    private void Instance_OnIAPInitialized(IStoreController storeCtrl)
    {
        Debug.Log("IAP Initialized, all product definitions.");

        foreach (var t in storeCtrl.products.all)
        {
            Debug.Log("Definition:" + t.definition.storeSpecificId + " localized price:" + t.metadata.localizedPriceString);
            // Empty store prices are skipped, so a fallback price built in GetLocalizedPriceById
            // stays in use. A non-empty store price overwrites that fallback.
            if (!string.IsNullOrEmpty(t.metadata.localizedPriceString)) m_localizedPriceMap[t.definition.storeSpecificId] = t.metadata.localizedPriceString;
            if (t.hasReceipt)
            {
                Debug.Log("IAP (" + t.definition.storeSpecificId + "): " + t.receipt);
                m_localReceipt[t.definition.storeSpecificId] = t.receipt;
            }
            else
            {
                Debug.Log("IAP (" + t.definition.storeSpecificId + "): empty");
                // Products without a receipt still get an entry, so GetLocalReceipt returns empty
                // for them, the same as for unknown ids.
                m_localReceipt[t.definition.storeSpecificId] = string.Empty;
            }
        }
    }

    public string GetLocalizedPriceById(int id)
    {
        // If the table has no entry for the id, the loading text is returned below and nothing is
        // cached.
        ZTableIapStore.Entry iapMapDataEntry = ZTableManager.Instance.GetIapStoreByID(id);
        if (iapMapDataEntry != null)
        {
            var productId = iapMapDataEntry.GetPlatformIdentifier();
            if (m_localizedPriceMap.ContainsKey(productId))
            {
                return m_localizedPriceMap[productId];
            }
            else
            {
                //build from local data
                string result = "$" + iapMapDataEntry.PriceDollar.ToLocalizedString("F2");
                // The built price is cached, so later calls return it until OnInitialized stores a
                // real store price for the same id.
                m_localizedPriceMap[productId] = result;
                return result;
            }
        }
        return Singleton<ZLocalizationManager>.Instance.Translate("TID_CODE_PRICESTR_LOADING");
    }

    public string GetLocalReceipt(int id)
    {
        ZTableIapStore.Entry iapMapDataEntry = ZTableManager.Instance.GetIapStoreByID(id);
        if (iapMapDataEntry != null)
        {
            var productId = iapMapDataEntry.GetPlatformIdentifier();
            if (m_localReceipt.ContainsKey(productId))
            {
                return m_localReceipt[productId];
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Initializes purchasing with the given products.
    /// </summary>
    /// <param name="productIds">Products to register.</param>
    public void InitializePurchasing(List<ZIAPProduct> productIds)
    {
        // Bail if we already have initialized.
        if (IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.Configure<IGooglePlayConfiguration>()
            .SetPublicKey(ZGameConfig.GooglePlayPublicKey);
        // Only the products passed in here are registered.
        builder.useCloudCatalog = false;

        for (int i = 0; i < productIds.Count; i++)
        {
            // Each product is registered by its id and productType.
            builder.AddProduct(productIds[i].id, productIds[i].productType);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Determines whether this instance is initialized.
    /// </summary>
    /// <returns><c>true</c> if this instance is initialized; otherwise, <c>false</c>.</returns>
    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return _storeController != null && _storeExtensionProvider != null;
    }

    /// <summary>
    /// Buies the product ID.
    /// </summary>
    /// <param name="productId">Product identifier.</param>
    public void BuyProductID(string productId)
    {
        // Failures found here are reported through onPurchaseFailed straight away, through the
        // same event that store failures use.
        if (IsInitialized())
        {
            // Look up the correct product for the platform.

            var product = _storeController.products.WithID(productId);
            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("IAP Purchasing product asychronously: '{0}'", product.definition.id));
                // ... buy the product. Expect a response either through ProcessPurchase() or OnPurchaseFailed() 
                // asynchronously.
                _storeController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                Debug.Log("IAP BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                CallPurchaseFailed(productId, PurchaseFailureReason.ProductUnavailable);
            }
        }
        else
        {
            Debug.Log("IAP BuyProductID FAIL. Not initialized.");
            CallPurchaseFailed(productId, PurchaseFailureReason.Unknown);
        }
    }

    /// <summary>
    /// Restores the purchases.
    /// </summary>
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("IAP RestorePurchases FAIL. Not initialized.");
            // Returns without raising onRestoreTransactionFinished, so listeners get no callback
            // in this case.
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("IAP RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = _storeExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) =>
            {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("IAP RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                if (onRestoreTransactionFinished != null)
                {
                    onRestoreTransactionFinished(result);
                }
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("IAP RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            // On platforms other than iOS and macOS, listeners are told false so they are not left
            // waiting.
            if (onRestoreTransactionFinished != null)
            {
                onRestoreTransactionFinished(false);
            }
        }
    }

    #region Interface implementations

    /// <summary>
    /// Called when Unity IAP is ready to make purchases.
    /// </summary>
    /// <param name="controller">Controller.</param>
    /// <param name="extensions">Extensions.</param>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("IAP OnInitialized");
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        // Overall Purchasing system, configured with products for this application.
        _storeController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        _storeExtensionProvider = extensions;

        Instance_OnIAPInitialized(controller);
        if (onIAPInitialized != null)
        {
            onIAPInitialized(_storeController);
        }
    }

    /// <summary>
    /// Called when Unity IAP encounters an unrecoverable initialization error.
    /// 
    /// Note that this will not be called if Internet is unavailable; Unity IAP
    /// will attempt initialization until it becomes available.
    /// </summary>
    /// <param name="error">Error.</param>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Only logs. The controller stays null, so IsInitialized() stays false and
        // InitializePurchasing can be called again.
        Debug.Log("IAP OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// Raises the purchase event.
    /// </summary>
    /// <param name="args">Arguments.</param>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Debug.Log("IAP Success: " + args.purchasedProduct.definition.storeSpecificId);
        Debug.Log("IAP Success transactionID: " + args.purchasedProduct.transactionID);

        if (onVerify != null)
        {
            return onVerify(args);
        }
        else
        {
            // Without a verifier, success is raised before the purchase is marked Complete.
            if (onPurchaseSuccess != null)
            {
                onPurchaseSuccess(args.purchasedProduct.definition.storeSpecificId);
            }
            return PurchaseProcessingResult.Complete;
        }
    }

    /// <summary>
    /// Safe to call with no subscribers.
    /// </summary>
    private void CallPurchaseFailed(string productId, PurchaseFailureReason failureReason)
    {
        if (onPurchaseFailed != null)
        {
            onPurchaseFailed(productId, failureReason);
        }
    }

    /// <summary>
    /// Raises the purchase failed event.
    /// </summary>
    /// <param name="product">Product.</param>
    /// <param name="failureReason">Failure reason.</param>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        CallPurchaseFailed(product.definition.storeSpecificId, failureReason);
        Debug.Log(System.String.Format("IAP OnPurchaseFailed: Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
    }

    private void ConsumeProduct(string productId, string unityId)
    {
        Debug.Log("IAP Consume product " + productId + " of " + unityId);
        if (_storeController != null)
        {
            // Looks up by store-specific id, unlike BuyProductID, which uses WithID.
            var product = _storeController.products.WithStoreSpecificID(productId);
            if (product == null)
            {
                Debug.Log("IAP After verify: " + unityId + " not found in products");
                // The product was not found, so the purchase is not confirmed and stays pending.
                return;
            }
            _storeController.ConfirmPendingPurchase(product);
        }
        else
        {
            Debug.Log("IAP After verify: store not initialized");
        }
    }

    /// <summary>
    /// Handles the verify result.
    /// </summary>
    /// <param name="errorCode">Error code.</param>
    public void OnVerifyResult(VerifyResult errorCode, string productId, string unityId)
    {
        // On ERROR the purchase is not confirmed, so it stays pending in the store.
        if (errorCode == VerifyResult.ERROR)
        {
            CallPurchaseFailed(productId, PurchaseFailureReason.Unknown);
            return;
        }
        // Confirms on SUCCESS, FAILED and DUPLICATE. DUPLICATE then raises neither success nor
        // failure.
        ConsumeProduct(productId, unityId);
        if (errorCode == VerifyResult.SUCCESS)
        {
            //buy success
            if (onPurchaseSuccess != null)
            {
                onPurchaseSuccess(productId);
            }
        }
        else if (errorCode == VerifyResult.FAILED)
        {
            CallPurchaseFailed(productId, PurchaseFailureReason.Unknown);
        }
    }

    /// <summary>
    /// Get product by store id
    /// </summary>
    /// <param name="storeId"></param>
    /// <returns></returns>
    public Product GetProduct(string storeId)
    {
        // Returns null until OnInitialized has run.
        if (_storeController == null)
        {
            return null;
        }
        var product = _storeController.products.WithStoreSpecificID(storeId);
        return product;
    }

    #endregion Interface implementations
}
