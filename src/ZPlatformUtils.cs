/*
 * Picks and exposes one helper for device services. Instance builds the Editor version inside the
 * Unity Editor and the Android version everywhere else, and callers reach every service through
 * it. The base class holds the shared logic: language-code mapping, random letter strings, file
 * copying, the local IPv4 address and the UTC offset. Device queries are abstract. The sharing,
 * gallery, permission and video hooks are empty virtual methods that a subclass may override.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.IO;
using UnityEngine;


public abstract class ZPlatformUtils
{
	/// <summary>
	/// Maps two-letter system language codes to the game's own codes. The lookup is case-sensitive,
	/// and any key not listed falls back to the default language.
	/// </summary>
	public static readonly Dictionary<string, string> LangMap = new Dictionary<string, string>
	{
		{"zh", "CH"},
		{"en", "EN"},
		{"de", "DE"},
		{"fr", "FR"},
		{"it", "IT"},
		{"ja", "JP"},
		{"ko", "KR"},
		{"es", "ES"},
		{"pt", "PT"},
		{"ru", "RU"}
	};
	private static ZPlatformUtils _instance;

	protected ZPlatformUtils()
	{
	}

	public static ZPlatformUtils Instance
	{
		get
		{
			// The helper is created on the first read and reused afterwards. Any run outside the
			// Editor gets the Android version.
			if(_instance == null)
			{
				if(Application.isEditor)
				{
					_instance = new ZPlatformUtilsEditor();
					Debug.Log("platform utils editor");
				}
				else
				{
					_instance = new ZPlatformUtilsAndroid();
					Debug.Log("platform utils android");
				}
			}

			return _instance;
		}
	}


	protected string SystemLangToLanguageCode(string sysLang)
	{
		// For example "ja" gives "JP", while "nl" is not in LangMap and gives
		// ZGameConfig.DefaultLanguage.
		if(LangMap.ContainsKey(sysLang))
		{
			return LangMap[sysLang];
		}

		return ZGameConfig.DefaultLanguage;
	}


	/// <summary>
	/// Builds a string of len lowercase letters, each drawn on its own from a new System.Random
	/// made for this call. A len of 0 gives an empty string.
	/// </summary>
	public string GenUUID(int len)
	{
		var s = new System.Text.StringBuilder(len);
		var rnd = new System.Random();

		for(int i = 0; i < len; i++)
		{
			int random = rnd.Next("abcdefghijklmnopqrstuvwxyz".Length);
			s.Append("abcdefghijklmnopqrstuvwxyz"[random]);
		}

		return s.ToString();
	}

	/// <summary>
	/// The device id, as GetUUID gives it.
	/// </summary>
	public string DevId
	{
		get { return GetUUID(); }
	}

	/// <summary>
	/// The store the build is deployed to, as the IAP servers name it.
	/// </summary>
	public virtual string GetDeployPlatform()
	{
		return GetPlatform().ToLower();
	}

	/// <summary>
	/// Lets the user pick a gallery picture, crops it to the given screen fractions (left, right,
	/// top, bottom) and writes it as a PNG to path; the device answers ZenSDK_ReadImageDone with
	/// "0" on success.
	/// </summary>
	public virtual void ReadGalleryImage(string path, float xLeft, float xRight, float yTop, float yBottom)
	{
	}

	/// <summary>
	/// The device's own privacy notice with a link to url; callback runs when it is accepted.
	/// </summary>
	public virtual void ShowSystemGdpr(string title, string msg, string ok, string url, string quit, System.Action callback)
	{
	}

	public virtual void RequestNotificationAuthorization(string cbParam = null)
	{
	}

	public virtual void GetNotificationAuthorization(string cbParam = null)
	{
	}

	public virtual void OpenNotificationSettings()
	{
	}

	public virtual void NativeShare(string title,string content,string url)
	{
	}

	public virtual void NativeShareImage(string title, string content, string url, string image)
	{
	}

	public virtual void NativeShareVideo(string title, string content, string url, string video)
	{
	}


	public virtual void SaveImage(string image)
    {
    }

    public virtual void SaveVideo(string video)
    {
    }

    public virtual bool InstagramInstalled()
    {
	    return false;
    }


	public virtual void InstagramImage(string image)
    {
    }

	public virtual void InstagramVideo(string video)
    {
    }

	public virtual void MakeVideo(string path, string namePrefix, int indexStart,int indexEnd, string videoName)
	{
	}


	/// <summary>
	/// Overwrites dstFile if it already exists. Any exception, such as a missing source, is caught
	/// and reported as false.
	/// </summary>
	public virtual bool CopyStreamingFile(string streamFile,string dstFile)
	{
		try
		{
			File.Copy(streamFile, dstFile, true);
			return true;
		}
		catch(Exception )
		{
			return false;
		}
	}

	public virtual string GetIpAddress()
	{
		IPHostEntry host;
		// Stays "?" when the lookup throws or the host has no IPv4 address.
		string localIP = "?";
		
		try
		{
			host = Dns.GetHostEntry(Dns.GetHostName());
		
			// Each IPv4 match overwrites the one before, so with several addresses the last IPv4
			// entry in AddressList is returned.
			foreach(IPAddress ip in host.AddressList)
			{
				if (ip.AddressFamily == AddressFamily.InterNetwork)
				{
					localIP = ip.ToString();
				}
			}
		}
		catch(Exception e)
		{
			Debug.Log(e.Message);
		}
		
		return localIP;	
	}

	public virtual string GetTimeZone()
	{
		var zone = TimeZone.CurrentTimeZone;
		var offset = zone.GetUtcOffset(DateTime.Now);
		// Only whole hours are kept. +5:30 gives "UTC+5", -8:00 gives "UTC-8", and a zero offset
		// gives "UTC+0" through the third format section.
		return "UTC" + offset.Hours.ToString("+#;-#;+0");
	}


	public abstract string GetUUID();
	public abstract int ConvertAdSize(int size);
	public abstract string GetSystemLanguage();
	public abstract string GetDeviceName();
	public abstract string GetPlatform();
	public abstract string GetPlatformVersion();
	public abstract void SendEmail(string title, string body, string address);
	public abstract void RateApp(string url);
	public abstract string GetCountryCode();
	public abstract void ScheduleNotifications(List<ZNotificationLogic.sNotification> nl);
	public abstract void ClearNotifications();
}
