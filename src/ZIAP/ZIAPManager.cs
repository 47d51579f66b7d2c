/*
 * Drives in-app purchases through Unity IAP and turns store results into events for the game.
 * Initialize registers the products and hands this object to UnityPurchasing as the store
 * listener; OnInitialized or OnInitializeFailed follows. Purchases, failures, resumes and restores
 * add payouts to the shared _payouts session and send receipts to a verifier, and
 * FinishOnePurchase records each verdict. Once every payout of the session is finished, it raises
 * onPurchaseFinish per payout or onRestoreTransactionFinished once, then clears the session.
 * BuyProductID, RestorePurchases and ResumePurchase refuse to start while a session still has
 * unfinished payouts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;


namespace ZIAP
{
    public class ZIAPManager : Singleton<ZIAPManager>, IStoreListener
    {
        // events
        public event Action<ZIAPEntrance, string, ZIAPError, string> onPurchaseFinish = delegate { };
        /// <summary>
        /// Receives the raw response text of the status request made by FetchSubscription.
        /// </summary>
        public event Action<string> onSubscriptionUpdated = delegate { };
        /// <summary>
        /// Gets the restore session's payouts, or null when the restore could not start.
        /// </summary>
        public event Action<List<ZPayout>, ZIAPError> onRestoreTransactionFinished = delegate { };
        /// <summary>
        /// True after the store has initialized, false when initialization failed.
        /// </summary>
        public event Action<bool> onIAPInitialized = delegate { };

        // public propeties
        public bool initialized { get; private set; }
        public ZIAPCommonField commonField { get; private set; }

        //
        private ZPayoutCollection _payouts;
        private ConfigurationBuilder _cfgBuilder;
        private IStoreController _storeController;
        private IExtensionProvider _storeExtensionProvider;

        private IAppleExtensions _appleExtensions;
        private IGooglePlayStoreExtensions _googlePlayStoreExtensions;
        /// <summary>
        /// Price text keyed by store-specific id, filled from store metadata at initialization and
        /// from fallback prices in GetLocalizedPriceById.
        /// </summary>
        private Dictionary<string, string> _localizedPriceMap = new Dictionary<string, string>();

        /// <summary>
        /// Must run before any purchase call: BuyProductID and RestorePurchases report
        /// IAP_NOT_INITIALIZED until OnInitialized sets initialized, and the network helpers read
        /// the commonField stored here.
        /// </summary>
        public void Initialize(List<ZIAPProduct> products, ZIAPCommonField commonField)
        {
            this.commonField = commonField;
            StandardPurchasingModule module = StandardPurchasingModule.Instance();
            // In the editor's fake store, StandardUser mode shows a purchase dialog so the tester
            // can approve or cancel.
            module.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;

            _cfgBuilder = ConfigurationBuilder.Instance(module);
            _cfgBuilder.Configure<IGooglePlayConfiguration>().SetPublicKey(ZGameConfig.GooglePlayPublicKey);
            _cfgBuilder.useCatalogProvider = false; // must be false. or inapp config it required:
            for (int i = 0; i < products.Count; i++)
            {
                _cfgBuilder.AddProduct(products[i].id, products[i].productType);
            }

            // Register for promotional purchases
            _cfgBuilder.Configure<IAppleConfiguration>().SetApplePromotionalPurchaseInterceptorCallback(OnPromotionalPurchase);
            Debug.Log("Setting Apple promotional purchase interceptor callback");

            // Initialization is asynchronous; its result arrives through OnInitialized or
            // OnInitializeFailed on this listener.
            UnityPurchasing.Initialize(this, _cfgBuilder);
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _storeController = controller;
            _storeExtensionProvider = extensions;

            _appleExtensions = extensions.GetExtension<IAppleExtensions>();
            _googlePlayStoreExtensions = extensions.GetExtension<IGooglePlayStoreExtensions>();
            // Deferred purchases are only logged by OnDeferred; nothing is added to the session
            // for them.
            _appleExtensions.RegisterPurchaseDeferredListener(OnDeferred);

            foreach (var item in controller.products.all)
            {
                _appleExtensions.SetStorePromotionVisibility(item, AppleStorePromotionVisibility.Show);
            }

            // Prices are cached before initialized turns true, so handlers of onIAPInitialized
            // already see store prices.
            Instance_OnIAPInitialized(controller);

            initialized = true;

            onIAPInitialized(true);
            // Sends the user properties from commonField to the server; the outcome is only
            // logged.
            SetUserProperties();
        }

        private void SetUserProperties()
        {
            ZIAPNetwork.Instance.SetUserProperties(commonField.MakeUserProperties(), (success, message) =>
            {
                Debug.LogFormat("[IAP] set user properties {0} : {1}", success, message);
            });
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("[IAP] OnInitializeFailed");
            switch (error)
            {
                case InitializationFailureReason.AppNotKnown:
                    Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
                    break;
                case InitializationFailureReason.PurchasingUnavailable:
                    // Ask the user if billing is disabled in device settings.
                    Debug.Log("[IAP] Billing disabled!");
                    break;
                case InitializationFailureReason.NoProductsAvailable:
                    // Developer configuration error; check product metadata.
                    Debug.Log("[IAP] No products available for purchase!");
                    break;
            }
            // Raised for every failure reason, including reasons the switch does not name.
            onIAPInitialized(false);
        }

        /// <summary>
        /// A session counts as open only while it has an unfinished payout; a null or fully
        /// finished collection lets a new one start.
        /// </summary>
        bool HasExistPurchase()
        {
            if (_payouts != null && !_payouts.isFinished())
                return true;
            return false;
        }

        public void BuyProductID(string productId)
        {
            if (!initialized)
            {
                onPurchaseFinish(ZIAPEntrance.BUY, productId, ZIAPError.IAP_NOT_INITIALIZED, string.Empty);
                Debug.Log("[IAP] BuyProductID FAIL. Not initialized.");
                return;
            }

            if (HasExistPurchase())
            {
                onPurchaseFinish(ZIAPEntrance.BUY, productId, ZIAPError.EXIST_PURCHASE, string.Empty);
                Debug.Log("[IAP] BuyProductID FAIL. Has other purchase session");
                return;
            }

            // WithID looks up the configured product id, whereas the callbacks below match by
            // store-specific id.
            Product product = _storeController.products.WithID(productId);
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("[IAP] Purchasing product asychronously: '{0}'", product.definition.id));
                // The BUY session is created before InitiatePurchase so that ProcessPurchase or
                // OnPurchaseFailed add their payout to it instead of opening a RESUME session.
                _payouts = new ZPayoutCollection(ZIAPEntrance.BUY);
                _storeController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("[IAP] BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                onPurchaseFinish(ZIAPEntrance.BUY, productId, ZIAPError.PRODUCT_NOT_AVAIABLE, string.Empty);
            }
        }

        public void RestorePurchases()
        {
            if (!initialized)
            {
                Debug.Log("[IAP] RestorePurchases FAIL. Not initialized.");
                onRestoreTransactionFinished(null, ZIAPError.IAP_NOT_INITIALIZED);
                return;
            }

            if (HasExistPurchase())
            {
                Debug.Log("[IAP] RestorePurchases FAIL. Has other purchase session");
                onRestoreTransactionFinished(null, ZIAPError.EXIST_PURCHASE);
                return;
            }

            // The new session is set before any branch, so the iOS branch leaves an empty RESTORE
            // session in place; because it is empty, it does not block later calls.
            _payouts = new ZPayoutCollection(ZIAPEntrance.RESTORE);

            // If we are running on an Apple device ... 
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Debug.Log("[IAP] RestorePurchases started ...");
            }
            else if (UnityEngine.Application.platform == RuntimePlatform.Android)
            {
                // the case of Google Play doesn't have a restore mechanism. Simply query the store to check the status of each
                // non-consummable and subscription to determine if previously purchased last time. 
                foreach (var product in _storeController.products.all)
                {
                    // Only products with a stored receipt are restored; each gets its payout
                    // before verification starts so that the verdict finds it.
                    if (product.hasReceipt && !string.IsNullOrEmpty(product.receipt))
                    {
                        Debug.LogFormat("[IAP] verify local product {0}", product.definition.storeSpecificId);
                        _payouts.AddPayout(product.definition.storeSpecificId, product.transactionID, product.definition.type);
                        VerifyProduct(product.transactionID, product.definition.storeSpecificId, product.receipt);
                    }
                }
                // If no product had a receipt, the session is still empty, so this reports
                // NO_PRODUCTS and clears it; otherwise the verdicts close the session, and if they
                // already have, _payouts is null and nothing happens.
                FinishRestoreEmpty();
            }
            else
            {
                // We are not running on an Apple device. No work is necessary to restore purchases.
                Debug.Log("[IAP] RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
                // On other platforms, the empty RESTORE session makes this raise
                // onRestoreTransactionFinished with NO_PRODUCTS.
                FinishRestoreEmpty();
            }
        }

        /// <summary>
        /// Reads a base64 Apple app receipt, validates it locally with AppleValidator, and restores
        /// the in-app purchases it lists: subscriptions whose expiration is still ahead of the
        /// current UTC time, and non-consumables. Each restored product gets a payout and is
        /// verified with the whole app receipt; unknown products and other types are only logged.
        /// </summary>
        private void RestoreWithAppReceipt(string receipt)
        {
            Debug.Log("[IAP] start restore with app receipt");
            byte[] googlePlayReceipt = Convert.FromBase64String(receipt);
            var apR = new AppleValidator(AppleTangle.Data()).Validate(googlePlayReceipt);

            foreach (AppleInAppPurchaseReceipt pr in apR.inAppPurchaseReceipts)
            {
                Product pro = _storeController.products.WithStoreSpecificID(pr.productID);
                if (pro != null)
                {
                    if (pro.definition.type == ProductType.Subscription)
                    {
                        // Example: a subscription that expired an hour ago is skipped, so it adds
                        // no payout and the session does not wait for it.
                        if (pr.subscriptionExpirationDate < DateTime.UtcNow)
                        {
                            Debug.Log("[IAP] RestoreWithAppReceipt local expired : " + pr.subscriptionExpirationDate + " now: " + DateTime.UtcNow);
                        }
                        else
                        {
                            _payouts.AddPayout(pro.definition.storeSpecificId, pro.transactionID, pro.definition.type);
                            VerifyProduct(pro.transactionID, pro.definition.storeSpecificId, receipt);
                        }
                    }
                    else if (pro.definition.type == ProductType.NonConsumable)
                    {
                        _payouts.AddPayout(pro.definition.storeSpecificId, pro.transactionID, pro.definition.type);
                        VerifyProduct(pro.transactionID, pro.definition.storeSpecificId, receipt);
                    }
                    else
                    {
                        Debug.LogError("[IAP] restore with app receipt unsupported restore type! " + pro.definition.type.ToString());
                    }
                }
                else
                {
                    Debug.LogError("[IAP] restore with app receipt no product config " + pr.productID);
                }
            }
        }

        /// <summary>
        /// Records one verdict and, when it settles the session's last pending payout, reports the
        /// session and clears it. A transaction id picks the payout exactly; without one, the first
        /// unfinished payout of that product is used.
        /// </summary>
        void FinishOnePurchase(string transactionId, string productId, ZIAPError error, string data)
        {
            Product product = _storeController.products.WithStoreSpecificID(productId);
            if (product == null)
            {
                Debug.LogFormat("[IAP] FinishOnePurchase has no product : {0}", productId);
                return;
            }

            if (!string.IsNullOrEmpty(transactionId))
                _payouts.FinishPayoutByTranslationId(transactionId, error, data);
            else
                _payouts.FinishPayoutByProductId(productId, error, data);

            Debug.LogFormat("[IAP] finish one purchase {0}({1}) error: {2}", productId, transactionId, error);

            // Example: for a session with payouts A and B, the call for A's verdict returns here,
            // and the events for both fire when B's verdict arrives.
            if (!_payouts.isFinished())
                return;

            switch (_payouts.entrance)
            {
                case ZIAPEntrance.BUY:
                case ZIAPEntrance.RESUME:
                    foreach (var payout in _payouts.all)
                        onPurchaseFinish(_payouts.entrance, payout.productId, payout.error, payout.data);
                    break;
                case ZIAPEntrance.RESTORE:
                    // Restore gets the whole list plus only the error of the last verdict; each
                    // payout keeps its own error.
                    onRestoreTransactionFinished(_payouts.all, error);
                    break;
            }

            // Clearing the session lets HasExistPurchase accept the next purchase and makes the
            // next ProcessPurchase open a new session.
            _payouts = null;
        }

        /// <summary>
        /// Closes a restore session that ended with no payouts at all; any other session is left
        /// alone.
        /// </summary>
        void FinishRestoreEmpty()
        {
            if (_payouts != null && _payouts.entrance == ZIAPEntrance.RESTORE && _payouts.all.Count <= 0)
            {
                onRestoreTransactionFinished(_payouts.all, ZIAPError.NO_PRODUCTS);
                _payouts = null;
            }
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            var product = args.purchasedProduct;
            var productId = product.definition.storeSpecificId;
            var translationId = product.transactionID;
            Debug.LogFormat("[IAP] start process purchase : {0} ({1})", productId, translationId);

            // A purchase arriving with no open session, such as one the store delivers again after
            // a restart, opens a RESUME session.
            if (_payouts == null)
                _payouts = new ZPayoutCollection(ZIAPEntrance.RESUME);
            _payouts.AddPayout(productId, translationId, product.definition.type);

            VerifyProduct(translationId, productId, args.purchasedProduct.receipt);

            // Returning Pending keeps the transaction open in the store until ConsumeProduct
            // confirms it after verification.
            return PurchaseProcessingResult.Pending; // we have to confirm pending purchase.
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            if (_payouts == null)
            {
                _payouts = new ZPayoutCollection(ZIAPEntrance.RESUME);
            }
            // The failure gets a payout with no transaction id and is finished at once by product
            // id, which picks the first unfinished payout of that product.
            _payouts.AddPayout(product.definition.storeSpecificId, null, product.definition.type);

            FinishOnePurchase(null, product.definition.storeSpecificId, ZIAPError.UNITY_ERROR, failureReason.ToString());
        }

        /// <summary>
        /// Returns false only when a session is open; for an unknown store-specific id, it returns
        /// true without starting a session.
        /// </summary>
        public bool ResumePurchase(string transactionId, string productId, string unityReceipt)
        {
            if (HasExistPurchase())
            {
                Debug.Log("[IAP] ResumePurchase has exist purchase!");
                return false;
            }

            Debug.Log("[IAP] start resume purchase! " + productId);

            var product = _storeController.products.WithStoreSpecificID(productId);
            if (product != null)
            {
                _payouts = new ZPayoutCollection(ZIAPEntrance.RESUME);
                _payouts.AddPayout(productId, transactionId, product.definition.type);

                VerifyProduct(transactionId, productId, unityReceipt);
            }
            return true;
        }

        /// <summary>
        /// The callback confirms the purchase with the store on VALID or INVALID. On UNKNOWN it
        /// leaves the purchase pending so it can be verified again later.
        /// </summary>
        void VerifyProduct(string transactionId, string productId, string unityReceipt)
        {
            Debug.LogFormat("[IAP] start verify: {0}", productId);

            // Outside the editor, Create reads this product's type and throws ArgumentException
            // for any type other than Subscription.
            Product product = _storeController.products.WithStoreSpecificID(productId);
            ZIAPVerifier.Create(product, unityReceipt, (ZIAPServerVerifyResult result, string message) =>
            {
                if (result == ZIAPServerVerifyResult.INVALID)
                {
                    Debug.LogFormat("[IAP] verify: {0} is invalid!", productId);
                    // The purchase is confirmed to the store before the session result is
                    // reported, for invalid receipts as well as valid ones.
                    ConsumeProduct(productId);
                    FinishOnePurchase(transactionId, productId, ZIAPError.INVAILD_RECEIPT, string.Empty);
                }
                else if (result == ZIAPServerVerifyResult.VALID)
                {
                    Debug.LogFormat("[IAP] verify: {0} is success!", productId);
                    ConsumeProduct(productId);
                    FinishOnePurchase(transactionId, productId, ZIAPError.NONE, message);
                }
                else if (result == ZIAPServerVerifyResult.UNKNOWN)
                {
                    Debug.LogFormat("[IAP] verify: {0} is unknown!", productId);
                    // VERIFY_WAITING still finishes the payout, so the session can close and
                    // report this error to the game.
                    FinishOnePurchase(transactionId, productId, ZIAPError.VERIFY_WAITING, string.Empty);
                }
            }).Verify();
        }

        /// <summary>
        /// Confirms the pending purchase to the store by store-specific id; before initialization,
        /// or for an unknown id, it only logs.
        /// </summary>
        void ConsumeProduct(string productId)
        {
            Debug.Log("[IAP] Consume product " + productId);
            if (_storeController != null)
            {
                var product = _storeController.products.WithStoreSpecificID(productId);

                if (product == null)
                    Debug.Log("[IAP] After verify: " + productId + " not found in products");
                else
                    _storeController.ConfirmPendingPurchase(product);
            }
            else
            {
                Debug.Log("[IAP] After verify: store not initialized");
            }
        }

        // Custom event handler for initiating deferred purchases.
        void OnDeferred(Product item)
        {
            Debug.LogFormat("[IAP] Purchase deferred: {0}", item.definition.id);
        }

        void OnPromotionalPurchase(Product item)
        {
            Debug.Log("[IAP] Attempted promotional purchase: " + item.definition.id);
            // Lets each intercepted promotional purchase go ahead at once, so it proceeds like an
            // ordinary purchase.
            _appleExtensions.ContinuePromotionalPurchases();
        }

        void Instance_OnIAPInitialized(IStoreController storeCtrl)
        {

            Debug.Log("[IAP] Initialized, all product definitions.");
            foreach (var product in storeCtrl.products.all)
            {
                Debug.Log("Definition:" + product.definition.storeSpecificId + " localized price:" + product.metadata.localizedPriceString);
                // The indexer overwrites any fallback price that GetLocalizedPriceById cached
                // earlier.
                _localizedPriceMap[product.definition.storeSpecificId] = product.metadata.localizedPriceString;
            }
        }

        public void FetchSubscription()
        {
            Debug.Log("[IAP] start to fetch subscription status.");
            // Reads commonField, so it can only run after Initialize.
            ZIAPNetwork.Instance.GetSubscriptionState(commonField.userId, (success, message) =>
            {
                if (success)
                    onSubscriptionUpdated(message);
                else
                    Debug.LogErrorFormat("[IAP] fetch subscription status error: {0}", message);
            });
        }

        /// <summary>
        /// Looks up the table row for id and returns the store price text for the row's platform
        /// identifier. Without a store price, it builds a dollar string from the table price,
        /// caches it and returns it. For an unknown id, it returns the translated loading text and
        /// caches nothing.
        /// </summary>
        public string GetLocalizedPriceById(int id)
        {
            var iapItem = ZTableManager.Instance.GetIapStoreByID(id);
            if (iapItem != null)
            {
                var productID = iapItem.GetPlatformIdentifier();
                if (_localizedPriceMap.ContainsKey(productID))
                    return _localizedPriceMap[productID];
                else
                {
                    var defaultPriceString = "$" + (iapItem.GetPriceDollar()).ToLocalizedString("F2");
                    _localizedPriceMap[productID] = defaultPriceString;
                    return defaultPriceString;
                }
            }
            else
            {
                return Singleton<ZLocalizationManager>.Instance.Translate("TID_CODE_PRICESTR_LOADING");
            }
        }
    }
}
