/*
 * Connects the in-app purchase store to game events and to server-side receipt checks.
 * registerEvents attaches handlers to ZIAPManager callbacks and starts store initialization from
 * the iap_store table. It then listens for game events that set purchase context, start a
 * purchase, restore a purchase, or offer the welcome offer. Receipts are checked locally with
 * Unity's CrossPlatformValidator and then confirmed by ZHttpManager. Results go back to
 * ZIAPManager.OnVerifyResult and into ZUserIAPData. Purchase context (_purchaseEnv) and the
 * purchase condition are shared between the event handlers and the later store callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using ZIAP;

public class ZPurchaseLogic : ZLogicBase
{
    /// <summary>
    /// Table ids of the subscription products in iap_store; the week id is the one looked up for
    /// restore and for the tracked price.
    /// </summary>
    public static readonly int PRODUCT_UNLIMITACCESS_1WEEK_ID = 1;
    public static readonly int PRODUCT_UNLIMITACCESS_1MONTH_ID = 2;
    public static readonly int PRODUCT_UNLIMITACCESS_1YEAR_ID = 3;

    private bool bLocalVerifyAndSyncUserIapData = false;
    /// <summary>
    /// Set when a purchase starts and read in OnPurchaseFailed to choose the failure dialog;
    /// nothing here resets it, so it keeps its value until the next IAP_Purchase event.
    /// </summary>
    private PurchaseCondition ePurchaseCondition = PurchaseCondition.NONE;

    public enum PurchaseCondition
    {
        NONE = 0,
        COMMON = 1,
        FIRST_GUIDE = 2,
        WELCOME = 3,
    }

    /// <summary>
    /// Where a purchase was started from. IAP_SetEnv fills it and DoBI reads it; an empty source
    /// means the purchase was not started manually.
    /// </summary>
    public class PurchaseEnv
    {
        public string source;
        public int pic;

        public PurchaseEnv()
        {
            this.source = string.Empty;
            this.pic = 0;
        }
    }

    private PurchaseEnv _purchaseEnv = new PurchaseEnv();

    /// <summary>
    /// Values of the paymentState field in the server's Google receipt; only the free-trial value
    /// is compared below.
    /// </summary>
    private const int PAYMENT_STATE_PENDING = 0;
    private const int PAYMENT_STATE_RECEIVED = 1;
    private const int PAYMENT_STATE_FREE_TRIAL = 2;

    public struct ServerPurchaseInfo
    {
        public string transactionId;
        public string productId;
        public bool active;
        public bool isTrail;
        public DateTime expireDate;

        /// <summary>
        /// The expiry is given as milliseconds since the Unix epoch, passed as a string and
        /// converted at once.
        /// </summary>
        public ServerPurchaseInfo(string transactionId, string productId, bool active, bool isTrail, string expireDateStr)
        {
           this.transactionId = transactionId;
           this.productId = productId;
           this.active = active;
           this.isTrail = isTrail;
           expireDate = FromMillisecondsTick(expireDateStr);
        }

        /// <summary>
        /// Int64.Parse throws on text that is not a number. As an example, "60000" gives one minute
        /// past midnight at the epoch, as a DateTime whose Kind is unspecified.
        /// </summary>
        static DateTime FromMillisecondsTick(string tick)
        {
            long ms = Int64.Parse(tick);
            TimeSpan span = TimeSpan.FromMilliseconds(ms);
            DateTime dt = new DateTime(1970, 1, 1) + span;
            return dt;
        }
    }

    /// <summary>
    /// Maps the iap_store product_type column to Unity's ProductType: 0 is consumable, 1
    /// non-consumable, 2 subscription. Any other value throws, and the exception leaves InitIAP and
    /// registerEvents.
    /// </summary>
    private UnityEngine.Purchasing.ProductType GetProductType(int pType)
    {
        switch(pType)
        {
            case 0: return ProductType.Consumable;
            case 1: return ProductType.NonConsumable;
            case 2: return ProductType.Subscription;
            default: throw new ArgumentOutOfRangeException("productType", "Unknown product type, check game table -> iap_store -> product_type");
        }
    }

    protected override void registerEvents()
    {
        // 监听IAP回调
        Singleton<ZIAPManager>.Instance.onPurchaseFailed += this.OnPurchaseFailed;
        // The callbacks are attached before InitIAP so that any callback raised during or after
        // initialization reaches these handlers.
        Singleton<ZIAPManager>.Instance.onPurchaseSuccess += this.OnPurchaseSuccess;
        Singleton<ZIAPManager>.Instance.onRestoreTransactionFinished += Instance_OnRestoreTransactionFinished;
        Singleton<ZIAPManager>.Instance.onVerify += this.OnVerifyPurchase;
        Singleton<ZIAPManager>.Instance.onIAPInitialized += Instance_OnIAPInitialized;
        InitIAP();

        ZGameEventComponent comp = GetEventComp();
        // Stores where the next purchase comes from, so DoBI can report it once the receipt is
        // confirmed.
        comp.Listen<GameEvents.IAP_SetEnv>((evt) =>
        {
            this._purchaseEnv.source = evt.source;
            this._purchaseEnv.pic = evt.pic;
        });
        comp.Listen<GameEvents.IAP_Purchase>((evt) =>
        {
            // A table id that is not found is ignored, and no waiting dialog is shown.
            ZTableIapStore.Entry entry = ZTableManager.Instance.GetIapStoreByID(evt.id);
            if (entry != null)
            {
                ePurchaseCondition = evt.condition;
                ZMainWaitingDialog.ShowWaiting();
                // Marks the app as leaving for the store purchase; OnPurchaseSuccess and
                // OnPurchaseFailed clear this mark again.
                ZAdLogic.SetLeavingApplicationReason(ZAdLogic.LEAVING_APPLICATION_REASON.PAUSE_FOR_IAP);
                Singleton<ZIAPManager>.Instance.BuyProductID(entry.GetPlatformIdentifier());
            }
        });
        comp.Listen<GameEvents.IAP_RestorePurchase>((evt) =>
        {
            // Only the local receipt of the one-week product is checked. An empty receipt shows
            // the "no purchase" message; a non-empty one goes through the same verification as a
            // new purchase.
            string receipt = Singleton<ZIAPManager>.Instance.GetLocalReceipt(PRODUCT_UNLIMITACCESS_1WEEK_ID);
            if (string.IsNullOrEmpty(receipt))
            {
                ZCommonMessageDialog dlg = ZCommonMessageDialog.Show(false, null);
                dlg.messageLabel.text = GameUtils.Localization("TID_CODE_NO_PURCHASE_NOW");
                dlg.buttonOneLabel.text = GameUtils.Localization("TID_UI_OK");
            }
            else
            {
                VerifyGoogleReceipt(receipt);
            }
        });

        comp.Listen<GameEvents.IAP_TryShowPurchaseWelcome>(evt => 
        {
            bool show = false;
            // The debug flag forces the dialog and skips the once-per-user check.
            if(evt.debug) {
                show = true;
            } else if (NeedShowPurchaseWelocome())
            {
                // The key is written before the purchase check, so a user who has already bought
                // still uses up the single showing.
                UpdateShowPurchaseWelcome();
                // no purchased or trial
                if ( !Singleton<ZGameRuntime>.Instance.userData.AlreadyPurchased ) {
                    show = true;
                }
            }

            if ( show ) {
                // The game config row 1 chooses the welcome variant: 1 to 4 push one of four
                // dialogs, and 0 or any other value shows nothing.
                switch( ZTableManager.Instance.GetGameConfigByID(1).IapWelcome ) {
                    case 0: break;
                    case 1:
                        Singleton<ZUIManager>.Instance.PushDialog("Main_IAP_Welcome_Dialog");
                        break;
                    case 2:
                        Singleton<ZUIManager>.Instance.PushDialog("Main_IAP_Welcome1_Dialog");
                        break;
                    case 3:
                        Singleton<ZUIManager>.Instance.PushDialog("Main_IAP_Welcome2_Dialog");
                    break;
                    case 4:
                        Singleton<ZUIManager>.Instance.PushDialog("Main_IAP_Welcome3_Dialog");
                        break;
                }
            }
        });
    }

    void InitIAP()
    {
        // Builds one store product per iap_store row, using the platform identifier of each entry
        // and its mapped product type.
        List<ZIAPProduct> skus = new List<ZIAPProduct>();
        List<ZTableIapStore.Entry> entries = ZTableManager.Instance.GetIapStore().entries;
        for (int i = 0; i < entries.Count; i++)
        {
            skus.Add(new ZIAPProduct(entries[i].GetPlatformIdentifier(), GetProductType(entries[i].ProductType)));
        }
        Singleton<ZIAPManager>.Instance.InitializePurchasing(skus);
    }

    private void Instance_OnRestoreTransactionFinished(bool result)
    {
        // Hides the waiting dialog whatever the result; only a failed restore shows the message.
        ZMainWaitingDialog.HideWaiting();
        if (!result)
        {
            ZCommonMessageDialog dlg = ZCommonMessageDialog.Show(false, null);
            dlg.messageLabel.text = GameUtils.Localization("TID_CODE_NO_PURCHASE_NOW");
            dlg.buttonOneLabel.text = GameUtils.Localization("TID_UI_OK");
        }
    }

    void Update() {
        try{
            // When any records are waiting, only the last verified record is sent to the server,
            // with no waiting dialog, and the pending count is then cleared. Any exception is
            // logged and does not leave the method.
            if( Singleton<ZGameRuntime>.Instance.userIAPData.PendingVerifyIAPRecords > 0	// has pending, only verify pending to save data
                ) {
                VerifyProductByIAPRecord(Singleton<ZGameRuntime>.Instance.userIAPData.LastVerifiedIAPRecord, false);

                // reset
                Singleton<ZGameRuntime>.Instance.userIAPData.ClearPendingVerifyIAPRecords();
            }
        }catch(Exception e) {
            Debug.LogError("Unknown error happens: " + e.Message);
        }
    }

    private bool NeedShowPurchaseWelocome()
    {
        // The flag is stored per user id on this device, for example "42Purchase_Welcome" for user
        // "42"; while that key is missing, the welcome has not been shown yet.
        string key = Singleton<ZGameRuntime>.Instance.userData.GetUserId() + "Purchase_Welcome";
        return PlayerPrefs.HasKey(key) == false;
    }

    private bool UpdateShowPurchaseWelcome()
    {
        string key = Singleton<ZGameRuntime>.Instance.userData.GetUserId() + "Purchase_Welcome";
        PlayerPrefs.SetInt(key, 1);
        return true;
    }

    void VerifyProductByIAPRecord(ZUserIAPRecord record, bool isShowWaiting)
    {
        // A null record, or one with no transaction id, is skipped without any server call.
        if (record != null && record.TransactionId != null && record.TransactionId.Length > 0)
        {
            DoVerifyProduct(record.UnityId, record.TransactionId, record.ProductId, record.UnityReceipt, isShowWaiting);
        }
    }

    void Instance_OnIAPInitialized(IStoreController obj)
    {
        // The store controller is not used; the event only tells game code that the store is
        // ready.
        GetEventComp().Send(GameEvents.IAP_PurchaseInitialized.Create());
    }

    /// <summary>
    /// Checks the receipt locally, then asks the server for Google's purchase data and updates the
    /// user's purchase state from the answer. Every return here is Pending. The real outcome
    /// reaches ZIAPManager.OnVerifyResult later, from the HTTP callback, and only on success.
    /// </summary>
    PurchaseProcessingResult VerifyGoogleReceipt(string receipt)
    {
        // Prepare the validator with the secrets we prepared in the Editor
        // obfuscation window.
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
            AppleTangle.Data(), Application.identifier);

        GooglePlayReceipt googleReceipt = null;
        try
        {
            // On Google Play, result has a single product ID.
            // On Apple stores, receipts contain multiple products.
            var result = validator.Validate(receipt);

            // Only the first validated receipt is used. An empty result, or a receipt that is not
            // a GooglePlayReceipt such as an Apple one, leaves googleReceipt null and ends the
            // method below.
            if(result.Length > 0) {
                googleReceipt = result[0] as GooglePlayReceipt;
            }
        }
        catch (IAPSecurityException e)
        {
            Debug.Log("Invalid receipt, not unlocking content:" + e.Message);
            return PurchaseProcessingResult.Pending;
        }
        catch(System.Exception e)
        {
            Debug.LogError("Unexcepted error when validating receipt:" + e.Message);
            return PurchaseProcessingResult.Pending;
        }

        if (googleReceipt == null)
        {
            return PurchaseProcessingResult.Pending;
        }

        ZMainWaitingDialog.ShowWaiting();
        Singleton<ZHttpManager>.Instance.FetchIAPInfor(
            googleReceipt.productID,
            googleReceipt.packageName,
            googleReceipt.purchaseToken, 
            "googleplay",
            (ZHttpManager.IAPInfor result)=>{
                ZMainWaitingDialog.HideWaiting();
                // If the request failed or the answer holds an error, nothing is updated and
                // OnVerifyResult is not called.
                if( false == result.bResult) {
                    Debug.Log("VerifyGoogleReceipt: bResult" + result.Message);
                    return;
                }

                Debug.Log("VerifyGoogleReceipt end: " + result.Message);
                JSONObject j = new JSONObject( result.Message );
                JSONObject content = j.GetField("content");

                string error = string.Empty;
                content.GetField(ref error, "error");
                if( error.Length > 0 ) {
                    Debug.LogError("VerifyGoogleReceipt content error : " + error);
                    return;
                }

                int paymentState = 0;
                string expiryTimeMillisec = string.Empty;

                JSONObject server_google_receipt = content.GetField("receipt");
                // Fields missing from the server receipt keep their defaults: paymentState 0 and
                // an empty expiry string.
                server_google_receipt.GetField(ref paymentState, "paymentState");
                server_google_receipt.GetField(ref expiryTimeMillisec,  "expiryTimeMillis");

                ServerPurchaseInfo serverPurchaseInfo = new ServerPurchaseInfo(
                                                            googleReceipt.transactionID, 
                                                            googleReceipt.productID, 
                                                            true,
                                                            paymentState == PAYMENT_STATE_FREE_TRIAL, 
                                                            expiryTimeMillisec);
                // BI
                DoBI(serverPurchaseInfo);

                // The Unity product id is not known on this path, so an empty string is passed.
                FinishVerify(googleReceipt.transactionID, string.Empty, googleReceipt.productID, receipt);
                ZUserIAPData userIAPData = Singleton<ZGameRuntime>.Instance.userIAPData;
                List<ServerPurchaseInfo> ListServerInfo = new List<ServerPurchaseInfo>();
                ListServerInfo.Add(serverPurchaseInfo);
                userIAPData.UpdateByServerVerifyResponse( ListServerInfo );

                // call verify result
                Singleton<ZIAPManager>.Instance.OnVerifyResult(ZIAPManager.VerifyResult.SUCCESS, googleReceipt.productID, string.Empty);
            }
        );

        return PurchaseProcessingResult.Pending;
    }

    void DoBI(ServerPurchaseInfo info)
    {
        // A transaction that has already been verified with success, for example one seen again
        // during a restore, is not logged a second time.
        ZUserIAPRecord record = Singleton<ZGameRuntime>.Instance.userIAPData.FindIAPRecordByTransactionId(info.transactionId);
        if (record != null && record.ServerVerifyState == VerifyState.VerifiedSuccess)
        {
            Debug.Log("[IAP LOG]:  has verified");        // typically restore
            return;
        }

        // A purchase counts as "manual" when a source was set through IAP_SetEnv; otherwise both
        // slot and event become "automatic".
        string slot = !string.IsNullOrEmpty(_purchaseEnv.source) ? "manual" : "automatic";
        ZTableIapStore.Entry entry = ZTableManager.Instance.GetIapStoreByID(PRODUCT_UNLIMITACCESS_1WEEK_ID);

        // A trial is logged with price 0 and 3 days. A paid purchase is logged with the one-week
        // product's dollar price and 7 days, whatever product was actually bought.
        float price = 0f;
        int day = 3;
        if ( ! info.isTrail ) {
            price = entry.PriceDollar;
            day = 7;
        }

        Debug.Log("[IAP LOG]:  productId: " + info.productId + " price: "
                        + price + " day: " + day + " slot: " + slot + " source: " + _purchaseEnv.source + " pic: " + _purchaseEnv.pic
                        );

        string evt = !string.IsNullOrEmpty(_purchaseEnv.source) ? _purchaseEnv.source : "automatic";

		Singleton<ZTrackingManager>.Instance.LogIAP(_purchaseEnv.pic, slot, evt, info.productId, 
                                                    info.transactionId, price, day);
    }

    void FinishVerify(string transactionId, string unityId, string storeIdentifier, string receipt)
    {
        // Records this transaction as the last verified one in the user's purchase data, together
        // with its ids and receipt.
        Singleton<ZGameRuntime>.Instance.userIAPData.UpdateLastVerifiedIAPRecord( transactionId, unityId, storeIdentifier, receipt );
    }

    private void OnPurchaseSuccess(string productId)
    {
        // The store id is looked up in iap_store; an unknown product returns before the waiting
        // dialog is hidden and before the event is sent.
        ZTableIapStore.Entry product = ZTableManager.Instance.GetIapStore().GetEntryByIdentifier(productId);
        if (product == null)
        {
            return;
        }

        Debug.Log("purchase success, get access for : " + product.SubscriptionPeriod + " days");
        ZMainWaitingDialog.HideWaiting();
        ZAdLogic.ClearLeavingApplicationReason(ZAdLogic.LEAVING_APPLICATION_REASON.PAUSE_FOR_IAP);
        GetEventComp().Send(GameEvents.IAP_PurchaseVerified.Create(productId));
    }

    private void OnPurchaseFailed(string productId, PurchaseFailureReason failureReason)
    {
        ZTableIapStore.Entry entry = ZTableManager.Instance.GetIapStore().GetEntryByIdentifier(productId);
        // A failure dialog is shown only for a known product, when the failure is not a duplicate
        // transaction and the user has not already purchased.
        if (entry != null && failureReason != PurchaseFailureReason.DuplicateTransaction
            && !Singleton<ZGameRuntime>.Instance.userData.AlreadyPurchased)
        {
            // 首次指引
            switch(ePurchaseCondition)
            {
                // A purchase started from the first-run guide gets its own failure dialog; every
                // other condition gets the common message box.
                case PurchaseCondition.FIRST_GUIDE:
                    {
                        Singleton<ZUIManager>.Instance.PushDialog("Main_Welcome_Failed_Dialog");
                    }
                    break;
                default:
                    {
                        ZCommonMessageDialog dlg = ZCommonMessageDialog.Show(false, null);
                        ZLocalizeLabel.SetText(dlg.messageLabel, "TID_CODE_RECHARGE_FAILED_DESC");
                        ZLocalizeLabel.SetText(dlg.buttonOneLabel, "TID_UI_CONFIRM");
                    }
                    break;
            }
        }

        Debug.Log("Purchase failed for id:" + productId + " reason:" + Enum.GetName(typeof(PurchaseFailureReason), failureReason));

        // These steps run for every failure, whether or not a dialog was shown: the waiting dialog
        // is hidden, the failure is sent as a game event and the leaving-for-purchase mark is
        // cleared.
        ZMainWaitingDialog.HideWaiting();
        GetEventComp().Send(GameEvents.IAP_PurchaseFailed.Create(productId, failureReason));
        ZAdLogic.ClearLeavingApplicationReason(ZAdLogic.LEAVING_APPLICATION_REASON.PAUSE_FOR_IAP);
    }

    bool SyncLocalIAPRecordWithAppleReceipt(PurchaseEventArgs args) {
        return false;
    }

    /// <summary>
    /// The local record is added before any validation, so it exists even when the Apple receipt
    /// cannot be checked. The method returns true in every case.
    /// </summary>
    bool LocalRecordAndCheckIAP(PurchaseEventArgs args) {
           //  利用原始交易验证本地记录的交易状态，同时更新本地记录的失效日期给广告使用
            string unityId = args.purchasedProduct.definition.id;
            string storeId = args.purchasedProduct.definition.storeSpecificId;
            string receipt = args.purchasedProduct.receipt;
            string transactionId = args.purchasedProduct.transactionID;

            ZUserIAPData userIAPData = Singleton<ZGameRuntime>.Instance.userIAPData;
            userIAPData.AddIAPRecord(transactionId, unityId, storeId, receipt);
            Debug.Log(string.Format("Locally Add IAP Record {0} - {1} ", storeId, transactionId));
        // The do { } while (false) block runs once and serves only as a block that break can leave
        // early when the receipt cannot be validated.
        do
        {
            AppleInAppPurchaseReceipt productReceipt = ValidateAppleIAPReceipt(args.purchasedProduct);
            if (productReceipt == null)
            {
                break;
            }

            // Copies the purchase, expiry and cancellation dates from the validated Apple receipt
            // into the local record that has the same transaction id.
            bool found = userIAPData.UpdateIAPRecord(transactionId, productReceipt.purchaseDate, productReceipt.subscriptionExpirationDate, productReceipt.cancellationDate);
            if (found)
            {
                Debug.Log("Verified receipt found purchased product " +transactionId + ", update local extracted expiration date");
            }
            else
            {
                Debug.LogError(string.Format("UpdateIAPRecord failed, transaction: {0} Not found", transactionId));
            }
        } while (false);

        return true;
    }

    /// <summary>
    /// Returns the Apple receipt entry whose transaction id matches the purchased product. It
    /// returns null when validation throws, when no entry matches, or when the match is not an
    /// Apple receipt.
    /// </summary>
    private AppleInAppPurchaseReceipt ValidateAppleIAPReceipt(Product purchasedProduct) {
        // Prepare the validator with the secrets we prepared in the Editor
        // obfuscation window.
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
            AppleTangle.Data(), Application.identifier);

        try
        {
            // On Google Play, result has a single product ID.
            // On Apple stores, receipts contain multiple products.

            var result = validator.Validate(purchasedProduct.receipt);

            // For informational purposes, we list the receipt(s)

            Debug.Log(string.Format("Find purchasedProduct {0} result in validated receipts Total: {1} Contents", purchasedProduct.transactionID, result.Length));

            // One Apple receipt can hold several purchases, so the entry is picked by transaction
            // id instead of by position.
            var productReceipt = Array.Find(result, receipt => receipt.transactionID == purchasedProduct.transactionID);
            if(productReceipt == null)
            {
                Debug.LogError("Failed to find product receipt from validated receipts with transactionID: " + purchasedProduct.transactionID);
                // When nothing matches, every transaction id in the receipt is logged; for Apple
                // entries the original transaction ids are logged as well.
                string allTransactionIds = string.Empty;
                string allOriginalTransactionIds = string.Empty;
                string allAppleTransactionIds = string.Empty;
                foreach (IPurchaseReceipt r in result)
                {
                    allTransactionIds += r.transactionID + "\n";
                    var appleReceipt = r as AppleInAppPurchaseReceipt;
                    if (appleReceipt != null)
                    {
                        allOriginalTransactionIds += appleReceipt.originalTransactionIdentifier + "\n";
                        allAppleTransactionIds += appleReceipt.transactionID + "\n";
                    }
                }
                Debug.LogError("Print all transactionIds of validated receipts:" + allTransactionIds);
                Debug.LogError("Print all Apple Original TransactionIds of validated receipts:" + allOriginalTransactionIds);
                Debug.LogError("Print all Apple TransactionIds of validated receipts:" + allAppleTransactionIds);

                return null;
            }
            
            Debug.Log(string.Format("Matched, Validator extracted product {0} found matched apple receipt", productReceipt.transactionID));
            var appleProductReceipt = productReceipt as AppleInAppPurchaseReceipt;
            if (appleProductReceipt != null)
            {
                return (AppleInAppPurchaseReceipt)appleProductReceipt;
            }
            else
            {
                Debug.LogError(string.Format("Failed to convert productReceipt {0} to AppleInAppPurchaseReceipt", productReceipt.transactionID));
                return null;
            }
        }
        catch (IAPSecurityException e)
        {
            Debug.Log("Invalid receipt, not unlocking content:" + e.Message);
            return null;
        }
        catch (System.Exception e)
        {
            Debug.LogError("Unexcepted error when validating receipt:" + e.Message);
            return null;
        }
    }

    /// <summary>
    /// Expects content.receiptInfo.purchases to be an object keyed by transaction id. Each key
    /// becomes the transaction id of one ServerPurchaseInfo. If purchases is missing or not an
    /// object, an empty list is returned.
    /// </summary>
    List<ServerPurchaseInfo> FetchAllProductPurchaseInfoFromJson(JSONObject contentObj)
    {
        JSONObject receiptInfo = contentObj.GetField("receiptInfo");
        JSONObject purchases = receiptInfo.GetField("purchases");

        List<ServerPurchaseInfo> ListServerPurchaseInfo = new List<ServerPurchaseInfo>();
        if (purchases == null || !purchases.IsObject)
        {
            return ListServerPurchaseInfo;
        }

        foreach (string key in purchases.keys)
        {
            JSONObject productInfo = purchases.GetField(key);

            bool active = false;
            bool isTrial = false;
            string expireDateStr = string.Empty;
            string productId = string.Empty;

            // Fields that are missing keep their defaults: inactive, not a trial, and empty ids or
            // date text.
            productInfo.GetField(ref active, "active");
            productInfo.GetField(ref expireDateStr, "expireDate");
            productInfo.GetField(ref isTrial, "isTrial");
            productInfo.GetField(ref productId, "productId");

            ListServerPurchaseInfo.Add(new ServerPurchaseInfo(key, productId, active, isTrial, expireDateStr));
        }

        return ListServerPurchaseInfo;
    }

    /// <summary>
    /// The Unity receipt is JSON whose Payload field is an escaped JSON string. Once unescaped and
    /// parsed, its "json" and "signature" fields are what the server checks. The store is always
    /// "googleplay".
    /// </summary>
    private void DoVerifyProduct(string unityId, string transactionId, string productId, string unityReceipt, bool isShowWaiting = true) {

        JSONObject jsonObj = new JSONObject(unityReceipt);

        string Payload = string.Empty;
        jsonObj.GetField(ref Payload, "Payload");

        string signature = string.Empty;
        string store = "googleplay";

        Payload = System.Text.RegularExpressions.Regex.Unescape(Payload);

        JSONObject p = new JSONObject(Payload);
        // Payload is reused here and now holds the inner purchase JSON; if the field is missing it
        // keeps the unescaped payload.
        p.GetField(ref Payload, "json");
        p.GetField(ref signature, "signature");

        if(isShowWaiting)  {
            ZMainWaitingDialog.ShowWaiting();
        }

        Singleton<ZHttpManager>.Instance.VerifyIAPRecord(transactionId, productId, Payload, signature, store.ToLower(), (ZHttpManager.VerifyResult result) => 
        {
            // The waiting dialog is hidden only when it was shown, using the same flag.
            if(isShowWaiting)  {
                ZMainWaitingDialog.HideWaiting();
            }

            // A failed request and a server answer with a non-empty error both report FAILED; only
            // an answer with no error reports SUCCESS.
            if (!result.bResult)
            {
                Debug.LogError(string.Format("Failed to verify IAP record {0} with server, error message: {1} ", transactionId, result.Message));
                Singleton<ZIAPManager>.Instance.OnVerifyResult(ZIAPManager.VerifyResult.FAILED, productId, unityId);
                return;
            }

            Debug.Log("result of IAP record verify is: " + result.Message);

            JSONObject j = new JSONObject(result.Message);

            JSONObject content = j.GetField("content");

            string error = string.Empty;
            content.GetField(ref error, "error");

            if (error.Length > 0)
            {
                Debug.LogError(string.Format("Server verify transaction: {0} product: {1} failed with error: {2}", transactionId, productId, error));
                Singleton<ZIAPManager>.Instance.OnVerifyResult(ZIAPManager.VerifyResult.FAILED, productId, unityId);
            }
            else
            {
                // call verify result
                Singleton<ZIAPManager>.Instance.OnVerifyResult(ZIAPManager.VerifyResult.SUCCESS, productId, unityId);

            }
        });
    }

    private PurchaseProcessingResult OnVerifyPurchase(PurchaseEventArgs args)
    {
        // Store purchases are always checked through the Google receipt path, using the purchased
        // product's receipt.
        return VerifyGoogleReceipt(args.purchasedProduct.receipt);
    }
}
