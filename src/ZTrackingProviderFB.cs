/*
 * Sends events to Facebook app events once the SDK is initialised and queues them until then;
 * purchases are not sent. OnFacebookInited replays the queue when the SDK reports ready.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;

public class ZTrackingProviderFB : IZTrackingProvider {
	public void Init()
	{
		Debug.Log("Init tracking provider FB");
	}

	public void LogPurchase(float dollar, string productId, string transactionId)
	{
	}
		
	private class CacheItem
	{
		public string name;
		public float valueToSum;
		public Dictionary<string, object> dict;
	}
	private List<CacheItem> _cachedList = new List<CacheItem>();
	public void OnFacebookInited()
	{
		Debug.Log("facebook init: " + FB.IsInitialized);
		if (!FB.IsInitialized) {
			return;
		}
		// Replays from the last queued item back, so events go out newest first; FB.IsInitialized
		// is now true, so none are queued again.
		for (int i = _cachedList.Count - 1; i >= 0; i--) {
			var item = _cachedList[i];
			LogEvent(item.name, item.valueToSum, item.dict);
		}
		_cachedList.Clear();
	}

	public void LogEvent(string name, float valueToSum, Dictionary<string, object> dict)
	{
		if (FB.IsInitialized) {
			Debug.Log("Facebook tracking: " + name);
			FB.LogAppEvent(name, valueToSum, dict);
		} else {
			var item = new CacheItem();
			item.name = name;
			item.valueToSum = valueToSum;
			// The dictionary is copied, so later changes by the caller do not alter the queued
			// event.
			item.dict = dict == null ? null : new Dictionary<string, object>(dict);
			_cachedList.Add(item);
		}
	}
}
