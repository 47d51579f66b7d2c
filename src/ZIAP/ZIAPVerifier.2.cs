/*
 * Two receipt verifiers that finish through the base class's OnFinshVerify.
 * ZIAPVerifierAlwaysSuccess reports VALID without any network call. ZIAPVerifierSubscription
 * builds a JSON request from the product, the raw Unity receipt and the common store fields, and
 * sends it through ZIAPNetwork. It then maps the reply to VALID, INVALID or UNKNOWN, together with
 * a message.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System.Text.RegularExpressions;
using System;
namespace ZIAP
{
    internal class ZIAPVerifierAlwaysSuccess : ZIAPVerifier
    {
        public ZIAPVerifierAlwaysSuccess(Product product, string unityReceipt, Action<ZIAPServerVerifyResult, string> onFinish):
            base(product, unityReceipt, onFinish)
        {
        }

        public override void Verify()
        {
            Debug.LogFormat("[IAP] >> DEBUG Verify Always success");
            if (_product.definition.type == ProductType.Subscription)
            {
                // The message differs by product type: subscriptions get data from
                // ZIAPTool.MakeFakeSubscriptionData, while other products get a fixed text.
                OnFinshVerify(ZIAPServerVerifyResult.VALID, ZIAPTool.MakeFakeSubscriptionData(_product.definition.storeSpecificId, 3600));
            }
            else
            {
                OnFinshVerify(ZIAPServerVerifyResult.VALID, "fake verify!");
            }
        }
    }
    internal class ZIAPVerifierSubscription : ZIAPVerifier
    {
        public ZIAPVerifierSubscription(Product product, string unityReceipt, Action<ZIAPServerVerifyResult, string> onFinish) :
            base(product, unityReceipt, onFinish)
        { 
        }

        public override void Verify()
        {
            Singleton<ZIAPNetwork>.Instance.VerifySubscription(
                MakeVerifyRequestData(),
                (success, message) =>
                {
                    Debug.Log("[IAP] >> verify subscription result" + success + " -> " + message);
                    // A transport failure is reported as UNKNOWN rather than INVALID, because no
                    // verdict on the receipt was received.
                    if (success)
                    {
                        try
                        {
                            JSONObject jsb = new JSONObject(message);
                            // Only an explicit result of "Failed" counts as INVALID; any other
                            // parseable reply, including one without a result field, is VALID and
                            // passes the whole reply text on.
                            if (jsb.HasField("result") && jsb["result"].str == "Failed")
                            {
                                OnFinshVerify(ZIAPServerVerifyResult.INVALID, "verify_failed");
                            }
                            else
                            {
                                OnFinshVerify(ZIAPServerVerifyResult.VALID, message);
                            }
                        }
                        catch (System.Exception e)
                        {
                            // Any exception while reading the reply ends as UNKNOWN.
                            OnFinshVerify(ZIAPServerVerifyResult.UNKNOWN, "verify_resp_error");
                        }
                    } else
                    {
                        OnFinshVerify(ZIAPServerVerifyResult.UNKNOWN, "network_error");
                    }

                }
            );
        }

        private JSONObject MakeVerifyRequestData()
        {
            JSONObject requestData = new JSONObject();
            JSONObject transationData = new JSONObject();
            transationData.SetField("project", Singleton<ZIAPManager>.Instance.commonField.gameId);
            transationData.SetField("deploy_platform", Singleton<ZIAPManager>.Instance.commonField.store);
            transationData.SetField("transaction_id", _product.transactionID);
            transationData.SetField("product_id", _product.definition.storeSpecificId);
            transationData.SetField("device_id", ZPlatformUtils.Instance.GetUUID());
            transationData.SetField("user_id", Singleton<ZIAPManager>.Instance.commonField.userId);
            transationData.SetField("type", (int)_product.definition.type);
            string rawPayload = string.Empty;
            // The Unity receipt is JSON whose Payload field holds the store's own receipt;
            // rawPayload stays empty if that field is missing.
            var rawReceiptContents = new JSONObject(_unityReceipt);
            rawReceiptContents.GetField(ref rawPayload, "Payload", null);

            if (Application.platform == RuntimePlatform.Android)
            {
                // On Android the Payload is an escaped JSON string that carries the purchase data
                // under json and its signature under signature; it is unescaped and parsed so both
                // can be sent as separate fields.
                string jsonString = Regex.Unescape(rawPayload);
                // Android Payload Wrapping, JSON->receipt, signature
                var storePayload = new JSONObject(jsonString);
                string sinature = string.Empty;
                string receipt = string.Empty;
                storePayload.GetField(ref receipt, "json", null);
                storePayload.GetField(ref sinature, "signature", null);

                transationData.SetField("receipt", receipt);
                transationData.SetField("signature", sinature);
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // On iOS the Payload is sent unchanged; on other platforms the transaction has no
                // receipt field.
                transationData.SetField("receipt", rawPayload);
            }

            requestData.SetField("transaction", transationData);

            JSONObject pDef = new JSONObject();
            pDef.SetField("type", (int)_product.definition.type);
            pDef.SetField("store_id", _product.definition.storeSpecificId);
            // payouts is always sent as an empty array.
            pDef.SetField("payouts", JSONObject.arr);
            requestData.SetField("product_definition", pDef);

            JSONObject pmet = new JSONObject();
            // The price is formatted with two decimals, so 4.5 becomes "4.50".
            pmet.SetField("localizedPrice", _product.metadata.localizedPrice.ToString("F2"));
            pmet.SetField("displayPrice", _product.metadata.localizedPriceString);
            pmet.SetField("currency", _product.metadata.isoCurrencyCode);
            requestData.SetField("product_metadata", pmet);
            return requestData;
        }
    }
}
