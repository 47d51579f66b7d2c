// Stand-in for Unity IAP (UnityEngine.Purchasing.Extension): the purchasing-module contract that
// ConfigurationBuilder.Instance takes. The game only imports this namespace.
namespace UnityEngine.Purchasing.Extension
{
    /// <summary>
    /// A store module handed to ConfigurationBuilder.Instance. The stand-in has one module,
    /// StandardPurchasingModule, which stands for the local unpaid store.
    /// </summary>
    public interface IPurchasingModule
    {
    }
}
