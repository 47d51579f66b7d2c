/*
 * Reports purchases to Adjust as revenue events in USD; other events are ignored. Init starts the
 * SDK in the production environment and fetches the Google advertising id in the background into
 * GPS_ADID, a null id stored as empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class ZTrackingProviderAdjust : IZTrackingProvider {
	/// <summary>
	/// The Google advertising id, once Adjust has reported it; empty until then.
	/// </summary>
	public static string GPS_ADID = string.Empty;

	public void Init()
	{
		Debug.Log("Init tracking provider Adjust");
		var environment = com.adjust.sdk.AdjustEnvironment.Production;
		var adjustConfig = new com.adjust.sdk.AdjustConfig(ZGameConfig.AdjustToken, environment, true);
		adjustConfig.setLogLevel(com.adjust.sdk.AdjustLogLevel.Debug);
		com.adjust.sdk.Adjust.start(adjustConfig);
		com.adjust.sdk.Adjust.getGoogleAdId((adid) => { GPS_ADID = adid ?? string.Empty; });
	}

	public void LogPurchase(float dollar, string productId, string transactionId)
	{
		var eventToken = ZGameConfig.AdjustPurchase;
		var adjustEvent = new com.adjust.sdk.AdjustEvent(eventToken);
		// The revenue is tagged with the transaction id and sent under the purchase event token
		// from the game config.
		adjustEvent.setRevenue(dollar, "USD");
		adjustEvent.setTransactionId(transactionId);
		com.adjust.sdk.Adjust.trackEvent(adjustEvent);
	}

	public void LogEvent(string name, float valueToSum, Dictionary<string, object> dict)
	{
	}
}
