/*
 * Implements the platform helper on Android by forwarding most calls as static calls on one Java
 * class, reached through an AndroidJavaClass that is created on first use and cached. Arguments
 * pass through as given, with three exceptions. GetUUID adds a random string of its own, saves add
 * a fixed "ColorBox" string, and the notification list is sent one entry at a time between begin
 * and end calls. GetPlatform and GetDeployPlatform return constants without calling Java.
 */
using System.Collections.Generic;
using UnityEngine;


public class ZPlatformUtilsAndroid : ZPlatformUtils
{
	private const string CLASS_NAME = "com.elsadex.core.Utils";
	private AndroidJavaClass _utilsClass;


	/// <summary>
	/// The handle is created on the first call and then kept, so later calls reuse the same Java
	/// class handle.
	/// </summary>
	private AndroidJavaClass GetUtilsClass()
	{
		if(_utilsClass == null)
		{
			_utilsClass = new AndroidJavaClass(CLASS_NAME);
		}

		return _utilsClass;
	}


	/// <summary>
	/// Each call makes a new AndroidJavaClass for Unity's player class and reads its static
	/// currentActivity field.
	/// </summary>
	private static AndroidJavaObject GetActivity()
	{
		var unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		var activity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");

		return activity;
	}


	/// <summary>
	/// Passes a fresh 10-letter string from GenUUID to the Java getUDID method and returns that
	/// method's result unchanged.
	/// </summary>
	public override string GetUUID()
	{
		string uuid = GenUUID(10);
		var utilsClass = GetUtilsClass();
		var _uuid = utilsClass.CallStatic<string>("getUDID", uuid);
		return _uuid;
	}


	public override string GetCountryCode()
	{
		var utilsClass = GetUtilsClass();
		var countryCode = utilsClass.CallStatic<string>("getCountryCode");
		return countryCode;
	}



	/// <summary>
	/// The conversion is done entirely in Java; the Editor version returns 0 instead.
	/// </summary>
	public override int ConvertAdSize(int size)
	{
		var utilsClass = GetUtilsClass();
		return utilsClass.CallStatic<int>("ConvertAdSize", size);
	}


	/// <summary>
	/// The language string from Java is mapped through SystemLangToLanguageCode, so an unlisted
	/// code such as "nl" becomes the default language.
	/// </summary>
	public override string GetSystemLanguage()
	{
		var utilsClass = GetUtilsClass();
		var systemLanguage = utilsClass.CallStatic<string>("getLanguage");
		return SystemLangToLanguageCode(systemLanguage);
	}


	public override string GetDeviceName()
	{
		var utilsClass = GetUtilsClass();
		return utilsClass.CallStatic<string>("getDeviceName");
	}


	public override string GetPlatform()
	{
		return "Android";
	}


	public override string GetPlatformVersion()
	{
		var utilsClass = GetUtilsClass();
		return utilsClass.CallStatic<string>("getOSVersion");
	}


	public override void SendEmail(string title, string body, string address)
	{
		var utilsClass = GetUtilsClass();
		utilsClass.CallStatic("sendEmail", title, body, address);
	}


	/// <summary>
	/// appId is passed unchanged to Java rateApp. The base declares this parameter as url, and the
	/// Editor version opens it as a URL.
	/// </summary>
	public override void RateApp(string appId)
	{
		var utilsClass = GetUtilsClass();
		utilsClass.CallStatic("rateApp", appId);
	}


	/// <summary>
	/// Sends the list as one batch: begin, one add call per entry in list order, then end. An empty
	/// list still sends both the begin and the end call.
	/// </summary>
	public override void ScheduleNotifications(List<ZNotificationLogic.sNotification> nl)
	{
		var utilsClass = GetUtilsClass();
		utilsClass.CallStatic("beginScheduleNotification");

		for(int i = 0, count = nl.Count; i < count; i++)
		{
			var notification = nl[i];

			// A positive intervalSeconds, such as 3600, gives a repeating notification. Zero or a
			// negative value schedules it once and leaves the interval out of the call.
			if(notification.intervalSeconds > 0)
			{
				utilsClass.CallStatic("addRepeatNotification", notification.id, notification.seconds, notification.title, notification.text, notification.intervalSeconds);
			}
			else
			{
				utilsClass.CallStatic("addNotification", notification.id, notification.seconds, notification.title, notification.text);
			}
		}

		utilsClass.CallStatic("endScheduleNotification");
	}


	public override string GetDeployPlatform()
	{
		return "googleplay";
	}


	public override void ReadGalleryImage(string path, float xLeft, float xRight, float yTop, float yBottom)
	{
		var utilsClass = GetUtilsClass();
		utilsClass.CallStatic("readGalleryImage", path, xLeft, xRight, yTop, yBottom);
	}


	/// <summary>
	/// The native dialog has no reply, so callback is not run here.
	/// </summary>
	public override void ShowSystemGdpr(string title, string msg, string ok, string url, string quit, System.Action callback)
	{
		var utilsClass = GetUtilsClass();
		// The title, message, button labels and url go to Java showGdpr in this order.
		utilsClass.CallStatic("showGdpr", title, msg, ok, url, quit);
	}


	public override void ClearNotifications()
	{
		var utilsClass = GetUtilsClass();
		utilsClass.CallStatic("unScheduleNotification");
	}


	public override void NativeShare(string title, string content, string url)
	{
		var utilsClass = GetUtilsClass();
		utilsClass.CallStatic("share",title,content,url);
	}


	public override void NativeShareImage(string title, string content, string url, string image)
	{
		var utilsClass = GetUtilsClass();
		utilsClass.CallStatic("shareImage", title, content, url, image);
	}

	public override void NativeShareVideo(string title, string content, string url, string video)
	{
		var utilsClass = GetUtilsClass();
		utilsClass.CallStatic("shareVideo", title, content, url, video);
	}

	public override void SaveImage(string image)
	{
		var utilsClass = GetUtilsClass();
		// The fixed "ColorBox" string comes before the image path; SaveVideo passes the same
		// string ahead of the video path.
		utilsClass.CallStatic("saveImage","ColorBox", image);
	}

	public override void SaveVideo(string video)
	{
		var utilsClass = GetUtilsClass();
		utilsClass.CallStatic("saveVideo", "ColorBox", video);
	}


	public override bool InstagramInstalled()
    {
		var utilsClass = GetUtilsClass();
		// Returns Java's answer instead of the base class's constant false.
		return utilsClass.CallStatic<bool>("instagramInstalled");
    }


	public override void InstagramImage(string image)
	{
		var utilsClass = GetUtilsClass();
		utilsClass.CallStatic("shareImageToInstagram", image);
    }


	public override void InstagramVideo(string video)
    {
		var utilsClass = GetUtilsClass();
		utilsClass.CallStatic("shareVideoToInstagram", video);
    }


	public override void MakeVideo(string path, string namePrefix, int indexStart, int indexEnd, string videoName)
	{
		var utilsClass = GetUtilsClass();
		// The name prefix and the frame range indexStart to indexEnd are passed as given.
		utilsClass.CallStatic("makeVideo", path, namePrefix, indexStart, indexEnd, videoName);
	}


	/// <summary>
	/// Replaces the base class's File.Copy with the Java copyStreamingFile and returns its boolean
	/// as the success result.
	/// </summary>
	public override bool CopyStreamingFile(string streamFile, string dstFile)
	{
		var utilsClass = GetUtilsClass();
		return utilsClass.CallStatic<bool>("copyStreamingFile", streamFile, dstFile);
	}
}
