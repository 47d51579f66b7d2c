using System.Collections.Generic;

/// <summary>
/// One analytics back end; ZTrackingManager creates it with new(), calls Init once, then passes
/// every event to it.
/// </summary>
public interface IZTrackingProvider
{
    void Init();

    void LogPurchase(float dollar, string productId, string transactionId);

    void LogEvent(string name, float valueToSum, Dictionary<string, object> dict);
}
