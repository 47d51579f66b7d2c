/*
 * Writes Init and each purchase to the Unity log, with product id, amount and transaction id;
 * events are ignored.
 */
using UnityEngine;
using System.Collections.Generic;

public class ZTrackingProviderDebug : IZTrackingProvider {
    public void Init()
    {
        Debug.Log("Init tracking provider debug");
    }

    public void LogPurchase(float dollar, string productId, string transactionId)
    {
        Debug.Log("Tracking purchase: " + productId + " " + dollar + " " + transactionId);
    }

    public void LogEvent(string name, float valueToSum, Dictionary<string, object> dict)
    {
    }
}
