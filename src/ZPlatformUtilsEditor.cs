/*
 * Serves device services inside the Unity Editor. Values come from Unity APIs, PlayerPrefs or
 * constants, and mail and rating open URLs. Notification calls do nothing and sharing only logs
 * errors. Gallery and video requests answer ZSDKManager's callbacks at once with fixed results.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;


public class ZPlatformUtilsEditor : ZPlatformUtils
{
	/// <summary>
	/// An empty value means the id is not loaded yet; GetUUID fills it from PlayerPrefs or with a
	/// new id.
	/// </summary>
	private string _uuid = string.Empty;


	/// <summary>
	/// Checks memory first, then the PlayerPrefs key "udid". Only when both are empty does it make
	/// a 4-letter id and store it, so later calls, and later runs once PlayerPrefs is written out,
	/// read the same id.
	/// </summary>
	public override string GetUUID()
	{
		if(_uuid != string.Empty)
		{
			return _uuid;
		}

		_uuid = PlayerPrefs.GetString("udid", string.Empty);

		if(_uuid == string.Empty)
		{
			_uuid = GenUUID(4);
			PlayerPrefs.SetString("udid", _uuid);
		}

		return _uuid;
	}


	/// <summary>
	/// Only the Chinese variants, German, French, Italian, Japanese and Korean are matched.
	/// English, Spanish, Portuguese, Russian and every other language give the default, unlike
	/// LangMap's longer list.
	/// </summary>
	public override string GetSystemLanguage()
	{
		//see Application.systemLanguage
		switch(Application.systemLanguage)
		{
			case SystemLanguage.Chinese:
			case SystemLanguage.ChineseSimplified:
			case SystemLanguage.ChineseTraditional:
				return "CH";

			case SystemLanguage.German:
				return "DE";

			case SystemLanguage.French:
				return "FR";

			case SystemLanguage.Italian:
				return "IT";

			case SystemLanguage.Japanese:
				return "JP";

			case SystemLanguage.Korean:
				return "KR";
		}

		return ZGameConfig.DefaultLanguage;
	}


	public override int ConvertAdSize(int size)
	{
		return 0;
	}


	public override string GetDeviceName()
	{
		return Application.platform.ToString();
	}


	public override string GetCountryCode()
	{
		return "US";
	}


	public override string GetPlatform()
	{
		return "Editor";
	}


	public override string GetPlatformVersion()
	{
		return string.Empty;
	}


	public override void RateApp(string url)
	{
		Application.OpenURL(url);
	}


	public override void SendEmail(string title, string body, string address)
	{
		// The subject and body are escaped but the address is not. For example "Hi there" becomes
		// "Hi%20there", since EscapeURL writes spaces as "+".
		title = MyEscapeURL(title);
		body = MyEscapeURL(body);

		Application.OpenURL("mailto:" + address + "?subject=" + title + "&body=" + body);
	}


	private string MyEscapeURL(string url)
	{
		return WWW.EscapeURL(url).Replace("+", "%20");
	}


	public override void ScheduleNotifications(List<ZNotificationLogic.sNotification> nl)
	{
	}


	public override void ClearNotifications()
	{
	}


	/// <summary>
	/// The Editor has no gallery: the picture already at path is taken as it is.
	/// </summary>
	public override void ReadGalleryImage(string path, float xLeft, float xRight, float yTop, float yBottom)
	{
		// The callback runs inside this call, before the method returns.
		Singleton<ZSDKManager>.Instance.ZenSDK_ReadImageDone("0");
	}

	/// <summary>
	/// The Editor makes no video, so the request ends as failed.
	/// </summary>
	public override void MakeVideo(string path, string namePrefix, int indexStart, int indexEnd, string videoName)
	{
		// As with ReadGalleryImage, the callback runs inside this call.
		Singleton<ZSDKManager>.Instance.ZenSDK_MakeVideoDone("1:not supported");
	}

	public override void ShowSystemGdpr(string title, string msg, string ok, string url, string quit, System.Action callback)
	{
		// The callback is not run here, so nothing waiting on acceptance continues in the Editor.
		Debug.Log("GDPR notice: " + title + " " + url);
	}

	public override void NativeShare(string title, string content, string url)
	{
		Debug.LogError("NativeShare not supported");
	}

	public override void NativeShareImage(string title, string content, string url, string image)
	{
		Debug.LogError("NativeShareImage not supported");
    }

	public override void NativeShareVideo(string title, string content, string url, string video)
    {
	    Debug.LogError("NativeShareVideo not supported");
    }
}
