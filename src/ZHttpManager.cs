/*
 * Sends in-app purchase requests to the IAP server as JSON posts and turns each reply into a
 * result struct for the caller's callback. Both requests wrap a content object with the game name
 * and a debug flag; VerifyIAPRecord posts a receipt to /verify, and FetchIAPInfor posts a Google
 * Play subscription token to /infor.
 */
using UnityEngine;
using System;

public class ZHttpManager : ZHttpManagerBase<ZHttpManager> {
    public string IAP_VERIFY_SERVER { get { return ZGameConfig.IAP_VERIFY_SERVER; } }
    public string GAME_NAME_FOR_IAP { get { return ZGameConfig.GAME_NAME_FOR_IAP; } }

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// The reply given to VerifyIAPRecord's callback; transactionId is copied from the request so
	/// the caller can match it to its purchase.
	/// </summary>
	public struct VerifyResult
	{
		public string transactionId;
		public bool bResult;
		public string Message;
	}

	public void VerifyIAPRecord(string transactionId, string productId, string receipt, string signature, string store, Action<VerifyResult> onResult) {
		
		JSONObject restApi = new JSONObject();
		restApi.SetField("deployPlatform", store.ToLower());
		restApi.SetField("userId", ZPlatformUtils.Instance.GetUUID());

		JSONObject receiptObj = new JSONObject();
		receiptObj.SetField("isBase64", true);
		receiptObj.SetField("productId", productId);
		receiptObj.SetField("transactionId", transactionId);
		// This test uses store as passed, not lowercased, so only exactly "googleplay" adds the
		// signature.
		if (store == "googleplay") {
			receiptObj.SetField("receipt", receipt);
			receiptObj.SetField("signature", signature);
		} else {
			receiptObj.SetField("receipt", receipt);
		}
		JSONObject dataObj = new JSONObject();
		dataObj.SetField("receipt", receiptObj);

		restApi.SetField("data", dataObj);

		JSONObject obj = new JSONObject();
		obj.SetField("gameNameForIAP", GAME_NAME_FOR_IAP);
		obj.SetField("debug", true);
		obj.SetField("content", restApi);

		// The reply's success flag and message fill the result; when onResult is null the reply is
		// dropped.
		MakeHTTPRequest(IAP_VERIFY_SERVER + "/verify", obj.ToString(), delegate(bool result, string message) {
			if (onResult != null) {
					var verifyResult = new VerifyResult();
					verifyResult.transactionId = transactionId;
					verifyResult.bResult = result;
					verifyResult.Message = message;
					onResult(verifyResult);
			}
		});
	}

	public struct IAPInfor
	{
		public bool bResult;
		public string Message;
	}

	public void FetchIAPInfor(string productId, string packageName, string purchaseToken, string store, Action<IAPInfor> onResult) {
		store = store.ToLower();
		// Any other store sends nothing and never calls onResult.
		if (store == "googleplay") {
			JSONObject restApi = new JSONObject();
			restApi.SetField("deployPlatform", store);
			restApi.SetField("userId", ZPlatformUtils.Instance.GetUUID());
			restApi.SetField("subscription", true);
			restApi.SetField("productId", productId);
			restApi.SetField("packageName", packageName);
			restApi.SetField("purchaseToken", purchaseToken);

			JSONObject obj = new JSONObject();
			obj.SetField("gameNameForIAP", GAME_NAME_FOR_IAP);
			obj.SetField("debug", true);
			obj.SetField("content", restApi);

			MakeHTTPRequest(IAP_VERIFY_SERVER + "/infor", obj.ToString(), delegate(bool result, string message) {
				if (onResult != null) {
					var infor = new IAPInfor();
					infor.bResult = result;
					infor.Message = message;
					onResult(infor);
				}
			});
		}
	}
}
