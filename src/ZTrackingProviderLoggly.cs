/*
 * Posts a whitelisted subset of events to Loggly as an HTTP form. Each event becomes four JSON
 * text fields: client and build describe the device and app, context adds the local time and a
 * fresh GUID, and reports holds a one-item array with the event type and its values.
 * ZTrackingManager runs the upload coroutine, since this class cannot start one itself.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class ZTrackingProviderLoggly : IZTrackingProvider {
	HashSet<string> _avaliableNames;
	/// <summary>
	/// Only these six event names pass SendEvent's check; any other name is dropped.
	/// </summary>
	public ZTrackingProviderLoggly()
	{
		_avaliableNames = new HashSet<string>();
		_avaliableNames.Add("game_start");
		_avaliableNames.Add("interstitial_show");
		_avaliableNames.Add("banner_show");
		_avaliableNames.Add("reward_video_show");
		_avaliableNames.Add("iap");
		_avaliableNames.Add("play_level");
	}
		
	public void Init()
	{
		Debug.Log("Init tracking provider Loggly");
	}

	public void LogPurchase(float dollar, string productId, string transactionId)
	{
	}

	/// <summary>
	/// The WWW request posts the form's bytes and is disposed once the coroutine resumes after it
	/// completes.
	/// </summary>
	public IEnumerator SendData(WWWForm form) {
		string lurl = "http://logs-01.loggly.com/inputs/YOUR_LOGGLY_TOKEN/tag/GameAnaly/";

		using WWW sendLog = new WWW(lurl, form.data);
		yield return sendLog;
	}

	public void LogEvent(string name, float valueToSum, Dictionary<string, object> dict)
	{
        SendEvent(name, valueToSum, dict);
	}

    private void SendEvent(string name, float valueToSum, Dictionary<string, object> dict)
    {
        // Nothing is sent before user data exists, and such events are not kept for later.
        if (Singleton<ZGameRuntime>.Instance.userData == null)
        {
            return;
        }
        if (!_avaliableNames.Contains(name))
        {
            return;
        }
        Debug.Log("tracking loggly: " + name);
        WWWForm form = new WWWForm();

        JSONObject client = new JSONObject();
        client.SetField("clientId", ZPlatformUtils.Instance.GetUUID());
        client.SetField("platform", ZPlatformUtils.Instance.GetPlatform());
        client.SetField("nation", ZPlatformUtils.Instance.GetCountryCode());
        client.SetField("language", Application.systemLanguage.ToString());
        if (Singleton<ZGameRuntime>.Instance.userData != null)
        {
            client.SetField("userId", Singleton<ZGameRuntime>.Instance.userData.GetUserId());
            client.SetField("groupId", Singleton<ZABTestManager>.Instance.GetGroup());
        }
        form.AddField("client", client.ToString());

        JSONObject context = new JSONObject();
        // The client time is the local time in the current culture's default format.
        context.SetField("clientTime", DateTime.Now.ToString());
        // The "D" format gives a 36-character hyphenated GUID, new for every event.
        context.SetField("logId", Guid.NewGuid().ToString("D"));
        context.SetField("bundleId", "com.example.pixelapp");
        form.AddField("context", context.ToString());

        JSONObject build = new JSONObject();
        build.SetField("environment", ZGameConfig.BuildEnv);
        build.SetField("deviceId", ZPlatformUtils.Instance.DevId);
        build.SetField("buildNo", ZGameConfig.BuildNumber);
        build.SetField("appVersion", Application.version);
        form.AddField("build", build.ToString());

        JSONObject dataObj = new JSONObject();
        dataObj.SetField("type", name);

        JSONObject dataCtx = new JSONObject();
        // The summed value is stored as text, next to the dictionary's values.
        dataCtx.SetField("valueToSum", valueToSum.ToString());

        JSONObject dictEvt = new JSONObject();
        if (dict != null)
        {
            // Each value is stored with ToString into data, a null value as null; dictEvt stays
            // empty.
            foreach (KeyValuePair<string, object> kv in dict)
            {
                dataCtx.SetField(kv.Key, kv.Value == null ? null : kv.Value.ToString());
            }
        }
        dataObj.SetField("customeEventParams", dictEvt.ToString());
        dataObj.SetField("data", dataCtx.ToString());

        // The reports field is JSON array text holding this one event.
        form.AddField("reports", "[" + dataObj.ToString() + "]");
        Singleton<ZTrackingManager>.Instance.StartCoroutine(SendData(form));
    }
}
