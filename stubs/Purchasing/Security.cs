// Stand-in for Unity IAP receipt validation (UnityEngine.Purchasing.Security): the validators,
// the receipt types they return and IAPSecurityException. The stand-in holds no store key or
// certificate, so validation always refuses: Validate throws IAPSecurityException. (The
// GooglePlayTangle/AppleTangle key classes are generated into the game: src/IAPTangles.cs.)
using System;
using System.Text.Json;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    public interface IPurchaseReceipt
    {
        string transactionID { get; }
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        private GooglePlayReceipt()
        {
        }

        public string productID { get; private set; }
        public string packageName { get; private set; }
        public string purchaseToken { get; private set; }
        public string transactionID { get; private set; }
    }

    public class AppleInAppPurchaseReceipt : IPurchaseReceipt
    {
        private AppleInAppPurchaseReceipt()
        {
        }

        public string productID { get; private set; }
        public DateTime purchaseDate { get; private set; }
        public DateTime subscriptionExpirationDate { get; private set; }
        public DateTime cancellationDate { get; private set; }
        public string originalTransactionIdentifier { get; private set; }
        public string transactionID { get; private set; }
    }

    public class AppleReceipt
    {
        private AppleReceipt()
        {
        }

        public AppleInAppPurchaseReceipt[] inAppPurchaseReceipts { get; private set; }
    }

    /// <summary>
    /// Checks Unity receipts against the store keys. The stand-in has no usable key, so after
    /// reading the receipt it refuses it.
    /// </summary>
    public class CrossPlatformValidator
    {
        private readonly string _appBundleId;

        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
            _appBundleId = appBundleId;
        }

        public IPurchaseReceipt[] Validate(string unityReceipt)
        {
            if (string.IsNullOrEmpty(unityReceipt))
            {
                throw new IAPSecurityException("Receipt is empty");
            }

            string store;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(unityReceipt))
                {
                    JsonElement root = doc.RootElement;
                    JsonElement storeElement;
                    if (root.ValueKind != JsonValueKind.Object
                        || !root.TryGetProperty("Store", out storeElement)
                        || !root.TryGetProperty("Payload", out _))
                    {
                        throw new IAPSecurityException("Not a Unity receipt: Store or Payload missing");
                    }
                    store = storeElement.ToString();
                }
            }
            catch (JsonException e)
            {
                throw new IAPSecurityException("Receipt is not JSON: " + e.Message);
            }

            throw new IAPSecurityException(string.Format(
                "Cannot verify the {0} receipt for {1}: no store key is available, receipt refused", store, _appBundleId));
        }
    }

    /// <summary>
    /// Checks an App Store receipt against Apple's root certificate, which the stand-in lacks.
    /// </summary>
    public class AppleValidator
    {
        public AppleValidator(byte[] appleRootCertificate)
        {
        }

        public AppleReceipt Validate(byte[] receiptData)
        {
            if (receiptData == null || receiptData.Length == 0)
            {
                throw new IAPSecurityException("Apple receipt is empty");
            }
            throw new IAPSecurityException("Cannot verify the Apple receipt: no Apple root certificate is available, receipt refused");
        }
    }
}
