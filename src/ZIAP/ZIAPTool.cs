/*
 * Receipt helpers: one reads the transaction id from a Unity receipt, and the other builds a fake
 * one-item GooglePlay subscription reply marked with the Editor environment.
 */
using System.Security.Cryptography;

namespace ZIAP
{
    public static class ZIAPTool
    {
        public static string DecodeTransactionID(string unityReceipt)
        {
            // Starts as an empty string and is returned as is unless GetField writes the
            // TransactionID field into it.
            string transactionID = string.Empty;

            JSONObject receiptObj = new JSONObject(unityReceipt);
            receiptObj.GetField(ref transactionID, "TransactionID");
            return transactionID;
        }

        public static string MakeFakeSubscriptionData(string productId, int duration)
        {
            JSONObject result = JSONObject.obj;
            result.SetField("result", "Ok");
            JSONObject subscriptions = JSONObject.arr;
            JSONObject obj = JSONObject.obj;
            obj.SetField("platform", "GooglePlay");
            obj.SetField("product_id", productId);
            obj.SetField("start_time", GameUtils.GetUnixTimeStamp().ToString());
            // expire_time is the start time plus duration in the unit of GetUnixTimeStamp; for
            // example, a stamp of 1000 with duration 60 gives 1060, and each of the two fields
            // reads the clock separately.
            obj.SetField("expire_time", (GameUtils.GetUnixTimeStamp() + duration).ToString());
            obj.SetField("auto_renewing", false);
            obj.SetField("is_active", true);
            obj.SetField("original_transaction_id", ZPlatformUtils.Instance.GenUUID(10));
            obj.SetField("environment", "Editor");
            subscriptions.Add(obj);
            result.SetField("subscriptions", subscriptions);

            return result.ToString();
        }
    }
}
