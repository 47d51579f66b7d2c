/*
 * Sends IAP messages to Unity's console with an "[IAP] : " prefix and forwards them to the
 * singleton's IAPLog. Upload is a coroutine that posts a form with the message, the platform UUID
 * and the device model.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class ZIAPLogger : Singleton<ZIAPLogger>
{
    Queue<string> log = new Queue<string>();

	private IEnumerator Upload(string logs)
	{
        WWWForm loggingForm = new WWWForm();
        loggingForm.AddField("type", "iap_error_log");
        loggingForm.AddField("Message", logs);
        loggingForm.AddField("User", ZPlatformUtils.Instance.GetUUID());
        loggingForm.AddField("Device_Model", SystemInfo.deviceModel);
        
		WWW post = new WWW("http://logs-01.loggly.com/inputs/YOUR_LOGGLY_TOKEN/tag/http/", loggingForm);

		// Yielding the WWW suspends the coroutine until the request finishes; the response is
		// never read.
		yield return post;
	}
	
    private void IAPLog(string message)
    {
    }
    
    public void FlushAndUpload()
    {
    }

    public static void Log(string message)
    {
        Debug.Log("[IAP] : " + message);
        Singleton<ZIAPLogger>.Instance.IAPLog(message);
    }

    public static void LogError(string message)
    {
        // Errors take the same IAPLog path as Log and differ only in console severity.
        Debug.LogError("[IAP] : " + message);
        Singleton<ZIAPLogger>.Instance.IAPLog(message);
    }
}
