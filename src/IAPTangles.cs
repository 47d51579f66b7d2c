namespace UnityEngine.Purchasing.Security
{
    /// <summary>
    /// The IAP plug-in generates these from the store keys in its obfuscation window. None are
    /// set up here, so they hold no key data and local receipt validation refuses every receipt.
    /// </summary>
    public class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    public class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }
}
