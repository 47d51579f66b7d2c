/*
 * On GameStart, posts a JSON login request to the configured server and applies the response's
 * content object to the ad config and the test config. The request carries the device id, group,
 * dynamic config version, lowercase platform and a fixed native version. Network, HTTP and parse
 * failures are only logged.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using System.Text;

public class ZLoginLogic : ZLogicBase
{
	public ZLoginLogic() {
	}

	protected override void registerEvents() {
		GetEventComp().Listen<GameEvents.GameStart>((evt) => {
			StartCoroutine(_Login());
		});
	}

	UnityWebRequest CreateUnityWebRequest(string url, string param) {
		UnityWebRequest request = new UnityWebRequest(url, "POST");
		byte[] bodyRaw = Encoding.UTF8.GetBytes(param);
		UploadHandlerRaw uploadHandlerRaw = new UploadHandlerRaw(bodyRaw);
		uploadHandlerRaw.contentType = "application/json; charset=UTF-8";
		request.uploadHandler = uploadHandlerRaw;
		request.downloadHandler = new DownloadHandlerBuffer();
		return request;
	}

	/// <summary>
	/// The body has the shape {"content":{clientId, group, dynVersion, platform, nativeVersion}}.
	/// </summary>
	string CreateLoginContent() {
		var rsp = new JSONObject();
		JSONObject content = new JSONObject();
		content.AddField("clientId", ZPlatformUtils.Instance.GetUUID());
		content.AddField("group", Singleton<ZABTestManager>.Instance.GetGroup());
		content.AddField("dynVersion", Singleton<ZABTestManager>.Instance.GetDynVersion());
		content.AddField("platform", ZPlatformUtils.Instance.GetPlatform().ToLower());
		content.AddField("nativeVersion", 6);
		rsp.AddField("content", content);
		return rsp.ToString();
	}

	IEnumerator _Login() {
		string server = ZGameConfig.LoginServerAddress;
        Debug.Log(CreateLoginContent());
		using UnityWebRequest www = CreateUnityWebRequest(server, CreateLoginContent());
		yield return www.Send();

		if (www.isNetworkError || www.isHttpError) {
			Debug.LogError(("Failed to fetch server response" + www.error));
		} else {
			try {
				// The ad config is built before the test config is loaded. If either call throws,
				// the rest is skipped and the message is logged.
				JSONObject rsp = JSONObject.Create(www.downloadHandler.text);
				JSONObject content = rsp.GetField("content");
				Singleton<ZAdConfigManager>.Instance.BuildConfigWithServerRsp(content);
				Singleton<ZABTestManager>.Instance.LoadConfigFromServer(content);
			} catch (System.Exception ex) {
				Debug.LogError("Login response parse error: " + ex.Message);
			}
		}
	}
}
